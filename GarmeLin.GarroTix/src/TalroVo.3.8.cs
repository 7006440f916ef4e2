/*
 * Rewrites a pattern instance XML document in place so that its parameters, variables and actions
 * match the shape this import expects, checking names against the objects in currentModel.
 * Parameter names are renamed or filled in. Variable attributes are renamed, turned into object
 * references and tagged with flag attributes, in a set order in which later steps rely on earlier
 * ones. Selections and tabs are passed to an overload of ConvertStandardActionPrintAndExcelToModes
 * with a flag that is true only for tabular tabs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            // Every parameter anywhere in the document is visited, and each one must carry a name
            // attribute. Replace changes every occurrence of TrnMode in the name, so
            // "TrnMode.Insert" becomes "K2BTrnMode.Insert".
            foreach (XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                if (parameter.Attributes["name"].Value.StartsWith("TrnMode."))
                {
                    parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
            {
                // Only the name attribute is tested and rewritten. An empty name becomes the
                // two-character literal '' (two single quotes).
                if (string.IsNullOrEmpty(parameter.Attributes["name"].Value))
                {
                    parameter.Attributes["name"].Value = "''";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // These renames must come first, because the conversion below and the loop read the
            // new names basedOn and SDT.
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertToReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            AddAttributeIfMissing(instanceFile.DocumentElement, "//variables/variable", "name");
            // The loop below reads SDT with no null check, so it relies on this step having given
            // each variable that attribute.
            AddAttributeIfMissing(instanceFile.DocumentElement, "//variables/variable", "SDT");
            #region sdtConvertedToDomain

            foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                // The value is resolved in this order: an SDT by plain name, then an SDT in
                // GeneXus.Common, then a domain, then a transaction, then the SDT named by the
                // part before the first dot. The first match wins.
                string sdtName = variable.Attributes["SDT"].Value;
                if (sdtName == string.Empty)
                {
                    continue;
                }

                if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName)) != null)
                {
                    ConvertToReference((XmlElement)variable, "SDT", ObjClass.SDT);
                    SetFlagAttribute((XmlElement)variable, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName)) != null)
                {
                    // The module is appended to the stored value, so "Address" becomes "Address,
                    // GeneXus.Common" before it is converted to a reference.
                    variable.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                    ConvertToReference((XmlElement)variable, "SDT", ObjClass.SDT);
                    SetFlagAttribute((XmlElement)variable, "sdt");
                }
                else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
                {
                    ((XmlElement)variable).SetAttribute("basedOn", sdtName);
                    ConvertToReference((XmlElement)variable, "basedOn", ObjClass.Domain);
                    // In the domain branch the SDT attribute is left unchanged, and the name is
                    // recorded in the class-level sdtConvertedToDomain collection.
                    sdtConvertedToDomain.Add(sdtName);
                }
                else
                {
                    Transaction trn = Transaction.Get(currentModel, new QualifiedName(sdtName));
                    if (trn != null)
                    {
                        // A transaction that is not a business component leaves the variable
                        // unchanged.
                        if (((PropertiesObject)trn).GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                        {
                            RenameAttribute((XmlElement)variable, "SDT", "transaction");
                            ConvertToReference((XmlElement)variable, "transaction", ObjClass.Transaction);
                            SetFlagAttribute((XmlElement)variable, "businessComponent");
                        }
                    }
                    else
                    {
                        // For "Customer.Item", nameParts[0] is "Customer", so the variable becomes
                        // an sdtItem when an SDT named Customer exists. The full dotted value is
                        // kept.
                        string[] nameParts = sdtName.Split(new char[] { '.' });
                        if (SDT.Get(currentModel, new QualifiedName(nameParts[0])) != null)
                        {
                            RenameAttribute((XmlElement)variable, "SDT", "sdtItem");
                            SetFlagAttribute((XmlElement)variable, "sdtItem");
                        }
                        else if (SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0])) != null)
                        {
                            variable.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
                            RenameAttribute((XmlElement)variable, "SDT", "sdtItem");
                            SetFlagAttribute((XmlElement)variable, "sdtItem");
                        }
                    }
                }
            }
            #endregion sdtConvertedToDomain
            // This runs after the loop, so basedOn values set in the domain branch are already
            // filled and are skipped.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement variable in documentElement.SelectNodes(xpath))
            {
                if (variable.Attributes[property] == null)
                {
                    continue;
                }

                // When the value ends in a space, every space in it is removed, not only the
                // trailing one, so "My Var " becomes "MyVar".
                if (variable.Attributes[property].Value.EndsWith(" "))
                {
                    variable.Attributes[property].Value = variable.Attributes[property].Value.Replace(" ", string.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                // Elements with a missing or empty domain attribute are skipped. Elements whose
                // domain has already been renamed to basedOn have nothing to check here.
                if (variable.Attributes["domain"] == null)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(variable.Attributes["domain"].Value))
                {
                    continue;
                }

                if (Domain.Get(currentModel, new QualifiedName(NormalizeObjectName(variable.Attributes["domain"].Value))) == null)
                {
                    // The first unknown domain stops the whole import. The message carries the raw
                    // value and the XPath used.
                    throw new ApplicationException("domain " + variable.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement variable in rootElement.SelectNodes(xpath))
            {
                // Only variables that have a name and an existing but empty basedOn attribute are
                // filled in. A missing basedOn is not created.
                if (variable.Attributes[nameAttribute] != null)
                {
                    if (variable.Attributes[basedOnAttribute] == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(variable.Attributes[basedOnAttribute].Value))
                    {
                        continue;
                    }

                    // The name is trimmed at both ends before lookup, so " CustomerId " is looked
                    // up and stored as "CustomerId" when an attribute with that name exists.
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variable.Attributes[nameAttribute].Value.Trim()) != null)
                    {
                        variable.Attributes[basedOnAttribute].Value = variable.Attributes[nameAttribute].Value.Trim();
                        ConvertToReference(variable, "basedOn", ObjClass.Attribute);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // The absolute paths match only when the document root is instance. Selections always
            // get false.
            foreach (XmlNode controlType in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(controlType, false);
            }
            foreach (XmlNode controlType in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // The comparison is exact and case-sensitive, and every tab must have a type
                // attribute.
                if (controlType.Attributes["type"].Value == "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(controlType, true);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(controlType, false);
                }
            }
        }
    }
}
