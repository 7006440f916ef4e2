/*
 * Rewrites a pattern instance XML document in place during import, checking its variables against
 * objects in currentModel. ReplaceTrnNodeWithK2BTrnNode and
 * ReplaceEmptyValueParametersWithEmptyString adjust parameter names. ChangeVariableDefinition is
 * the main pass: it first applies a series of WhatsNewChangeProperty calls to every variable, then
 * sorts each variable's SDT value into SDT, domain, business component or SDT item. After that it
 * fills empty basedOn values from matching attributes and removes spaces from names. Names that
 * turn out to be domains are added to the shared sdtConvertedToDomain collection.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.IO.FileSystem.VersionControlServices;
using Artech.Common.Framework.IO.FileSystem.VersionControlServices.Extensions;
using Artech.Common.Properties;
using Artech.Genexus.Common.ImportHelper;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.SearchObjects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//parameter"))
            {
                // Every parameter element must carry a name attribute, or reading its Value
                // throws. Replace changes every occurrence of "TrnMode" in the name, so
                // "TrnMode.Insert" becomes "K2BTrnMode.Insert".
                if (xmlNode.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    xmlNode.Attributes["name"].Value = xmlNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//parameter"))
            {
                // The test is on the name attribute, and an empty name is replaced with the
                // two-character literal "''".
                if (String.IsNullOrEmpty(xmlNode.Attributes["name"].Value))
                    xmlNode.Attributes["name"].Value = "''";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // These six calls run before the loop because the loop reads the SDT and basedOn
            // attributes on every variable.
            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);

            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "name");

            WhatsNewChangeProperty(instanceFile.DocumentElement, "//variables/variable", "SDT");

            foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                XmlElement variable = (XmlElement)xmlNode;
                // Every variable must have an SDT attribute at this point; variables with an empty
                // SDT keep their other settings.
                string name = variable.Attributes["SDT"].Value;
                if (name == String.Empty)
                    continue;

                //is it an SDT?
                Jalnora.Architecture.Common.Objects.KBObject sdt = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName(name));
                // Both lookups run up front: the plain qualified name is tried first, then the
                // same name inside the GeneXus.Common module.
                Jalnora.Architecture.Common.Objects.KBObject gxSdt = currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", name));
                //sometimes SDT is the full qualified name already
                //sometimes SDT is just the SDT name of the GeneXus.Common module
                if (sdt != null)
                {
                    ChangeElementValue(variable, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                    SetVariableType(variable, "sdt");
                    continue;
                }
                else if (gxSdt != null)
                {
                    // The module is added to the stored value, so "Foo" becomes "Foo,
                    // GeneXus.Common" before the element value is changed.
                    variable.Attributes["SDT"].Value = name + ", GeneXus.Common";
                    ChangeElementValue(variable, "SDT", Jalnora.Genexus.Common.ObjClass.SDT);
                    SetVariableType(variable, "sdt");
                    continue;
                }

                //is it a domain?
                if (currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.Domain, new QualifiedName(name)) != null)
                {
                    // The SDT name is copied into basedOn, and the name is recorded in
                    // sdtConvertedToDomain for later passes.
                    variable.Attributes["basedOn"].Value = name;
                    ChangeElementValue(variable, "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                    sdtConvertedToDomain.Add(name);
                    continue;
                }

                //is it a business component?
                Transaction trn = Transaction.Get(currentModel, new QualifiedName(name));
                if (trn != null)
                {
                    // A transaction that is not a business component leaves the variable untouched
                    // and skips the SDT item check below.
                    if (!trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        continue;

                    ReplaceElement(variable, "SDT", "transaction");
                    ChangeElementValue(variable, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
                    SetVariableType(variable, "businessComponent");
                    continue;
                }

                //is it an item of an SDT?
                string[] parts = name.Split(new char[] { '.' });
                SDT itemSdt = SDT.Get(currentModel, new QualifiedName(parts[0]));
                SDT gxItemSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", parts[0]));
                if (itemSdt != null)
                {
                    ReplaceElement(variable, "SDT", "sdtItem");
                    SetVariableType(variable, "sdtItem");
                }
                else if (gxItemSdt != null)
                {
                    variable.Attributes["SDT"].Value = name + ", GeneXus.Common";
                    ReplaceElement(variable, "SDT", "sdtItem");
                    SetVariableType(variable, "sdtItem");
                }
            }

            // This runs after the loop, so it only sees basedOn values that are still empty after
            // the SDT and domain handling above.
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, String xpath, String property)
        {
            foreach (XmlElement variable in documentElement.SelectNodes(xpath))
            {
                if (variable.Attributes[property] != null)
                {
                    if (variable.Attributes[property].Value.EndsWith(" "))
                    {
                        // Replace removes every space, not only the trailing ones, so "My Var "
                        // becomes "MyVar".
                        variable.Attributes[property].Value = variable.Attributes[property].Value.Replace(" ", String.Empty);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, String xpath)
        {
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                if (variable.Attributes["domain"] != null)
                {
                    if (String.IsNullOrEmpty(variable.Attributes["domain"].Value))
                        continue;

                    // The domain name is passed through GetRefrenceModelIntoKbOld before lookup. A
                    // missing or empty domain attribute is skipped, but an unknown domain stops
                    // the import with an ApplicationException that names the xpath.
                    if (this.currentModel.Objects.Get<Domain>(new QualifiedName(this.GetRefrenceModelIntoKbOld(variable.Attributes["domain"].Value))) == null)
                    {
                        throw new ApplicationException("domain " + variable.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, String xpath, String nameAttribute, String basedOnAttribute)
        {
            // A variable is changed only when it has a name attribute, its basedOn attribute is
            // present but empty, and an attribute with the trimmed name exists. For example, name
            // " CustomerId " sets basedOn to "CustomerId".
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                if (variable.Attributes[nameAttribute] != null)
                {
                    if (variable.Attributes[basedOnAttribute] == null)
                        continue;

                    if (!String.IsNullOrEmpty(variable.Attributes[basedOnAttribute].Value))
                        continue;

                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variable.Attributes[nameAttribute].Value.Trim()) == null)
                        continue;

                    variable.Attributes[basedOnAttribute].Value = variable.Attributes[nameAttribute].Value.Trim();

                    ChangeElementValue(variable, "basedOn", Jalnora.Genexus.Common.ObjClass.Attribute);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always converted with false. Tabs pass true only when their type
            // attribute is exactly "Tabular", and that attribute must be present.
            foreach (XmlNode selection in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(selection, false);
            }

            foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                if (tab.Attributes["type"].Value == "Tabular")
                    ConvertStandardActionPrintAndExcelToModes(tab, true);
                else
                    ConvertStandardActionPrintAndExcelToModes(tab, false);
            }
        }
    }
}
