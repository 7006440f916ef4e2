/*
 * Rewrites a pattern instance XML document in place. It renames parameter names, reworks variable
 * type attributes by checking them against the knowledge base in currentModel, and sends a flag
 * for each selection and tab to the standard action overload. Each public method selects elements
 * by XPath and edits their attributes directly, returning nothing. ChangeVariableDefinition is the
 * main path: it resolves each variable's SDT name as an SDT, domain, business component or SDT
 * item, and records the names it turned into domains in sdtConvertedToDomain.
 * DeleteWhiteSpaceAtEndOfVariable and FixVariableBasedOnProperty run at its end, while
 * ValidateDomainProperty throws on the first domain the model lacks.
 */
using System;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Common.Util;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
        {
            XmlNode node;
            // Every parameter element in the document needs a name attribute, because its value is
            // read without a null check.
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//parameter"))
            {
                node = xmlNode;

                switch (node.Attributes.GetNamedItem("name").Value)
                {
                    default:
                        // String.Replace changes every occurrence, so "TrnMode.Insert" becomes
                        // "K2BTrnMode.Insert"; names not starting with "TrnMode." are left alone.
                        if (node.Attributes.GetNamedItem("name").Value.StartsWith("TrnMode."))
                        {
                            node.Attributes.GetNamedItem("name").Value = node.Attributes.GetNamedItem("name").Value.Replace("TrnMode", "K2BTrnMode");
                        }
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            XmlNode node;
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("//parameter"))
            {
                node = xmlNode;

                switch (node.Attributes.GetNamedItem("name").Value)
                {
                    default:
                        // The name attribute is tested, not a value: a parameter whose name is
                        // empty gets the two-character literal '' as its name, and all others are
                        // untouched.
                        if (String.IsNullOrEmpty(node.Attributes.GetNamedItem("name").Value))
                        {
                            node.Attributes.GetNamedItem("name").Value = "''";
                        }
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            ConvertAttributeTypeToAttributeBasedOn(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
            ConvertAttributeTypeToAttributeBasedOn(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
            ConvertTypeToBasedOn(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
            ConvertAttributeTypeToAttributeBasedOn(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
            ConvertAttributeTypeToAttributeBasedOn(instanceFile.DocumentElement, "//variables/variable", "name");
            ConvertAttributeTypeToAttributeBasedOn(instanceFile.DocumentElement, "//variables/variable", "SDT");

            // The loop reads SDT and writes basedOn on each variable without null checks, so every
            // variable needs both attributes by the time it runs.
            foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
            {
                var sdt = xmlNode.Attributes.GetNamedItem("SDT").Value;

                // An empty SDT leaves nothing to resolve, so the variable is skipped.
                if (sdt == string.Empty)
                    continue;

                {
                    // The name is looked up both as given and inside the GeneXus.Common module; a
                    // match as given wins over the common module.
                    var existsSdtObject = currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdt));
                    var existsSdtCommonObject = currentModel.GetObjectByName(ObjClass.SDT,
                        new QualifiedName("GeneXus.Common", sdt));

                    if (existsSdtObject != null)
                    {
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "SDT", ObjClass.SDT);
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "sdt");
                        continue;
                    }

                    if (existsSdtCommonObject != null)
                    {
                        // The value gains the module suffix, so "Address" becomes "Address,
                        // GeneXus.Common", before the attribute is converted.
                        xmlNode.Attributes.GetNamedItem("SDT").Value = $"{sdt}, GeneXus.Common";
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "SDT", ObjClass.SDT);
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "sdt");
                        continue;
                    }
                }

                // Tried only when no SDT of that name exists: the name is copied into basedOn and
                // remembered in sdtConvertedToDomain.
                if (currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(sdt)) != null)
                {
                    xmlNode.Attributes.GetNamedItem("basedOn").Value = sdt;
                    ConvertTypeToBasedOn((XmlElement)xmlNode, "basedOn", ObjClass.Domain);
                    sdtConvertedToDomain.Add(sdt);
                    continue;
                }

                Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdt));
                // A transaction match ends processing of the variable either way; only one whose
                // idISBUSINESSCOMPONENT property is true has its SDT attribute renamed to
                // transaction, and others keep their attributes.
                if (transaction != null)
                {
                    if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                    {
                        ChangeAttributeName((XmlElement)xmlNode, "SDT", "transaction");
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "transaction", ObjClass.Transaction);
                        ConvertTypeToBasedOn((XmlElement)xmlNode, "businessComponent");
                    }
                    continue;
                }

                // The last resort treats the name as an item of a structured type: "Order.Line"
                // splits to parent "Order", and if that SDT exists, locally first and then in
                // GeneXus.Common, SDT is renamed to sdtItem. A name matching nothing is left
                // unchanged.
                string[] sdtNameParts = sdt.Split(new char[] { '.' });
                SDT parentSdt = SDT.Get(currentModel, new QualifiedName(sdtNameParts[0]));
                SDT parentSdtCommon = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtNameParts[0]));

                if (parentSdt != null)
                {
                    ChangeAttributeName((XmlElement)xmlNode, "SDT", "sdtItem");
                    ConvertTypeToBasedOn((XmlElement)xmlNode, "sdtItem");
                    continue;
                }

                if (parentSdtCommon != null)
                {
                    xmlNode.Attributes.GetNamedItem("SDT").Value = $"{sdt}, GeneXus.Common";
                    ChangeAttributeName((XmlElement)xmlNode, "SDT", "sdtItem");
                    ConvertTypeToBasedOn((XmlElement)xmlNode, "sdtItem");
                }
            }

            // Runs after the loop so that basedOn values set from domains are kept, since
            // FixVariableBasedOnProperty only fills an empty basedOn.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
            DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
        {
            foreach (XmlElement xmlElement in documentElement.SelectNodes(xpath))
            {
                // Triggers only when the value ends with a space, but then removes every space in
                // it: "My Var " becomes "MyVar", while "My Var" stays as is.
                if (xmlElement.Attributes.GetNamedItem(property) != null && xmlElement.Attributes.GetNamedItem(property).Value.EndsWith(" "))
                {
                    xmlElement.Attributes.GetNamedItem(property).Value = xmlElement.Attributes.GetNamedItem(property).Value.Replace(" ", string.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement xmlElement in rootElement.SelectNodes(xpath))
            {
                // Elements with no domain or an empty one pass; the first domain not found in
                // currentModel stops the check with an ApplicationException naming the value and
                // the XPath.
                if (xmlElement.Attributes.GetNamedItem("domain") == null || String.IsNullOrEmpty(xmlElement.Attributes.GetNamedItem("domain").Value))
                {
                    continue;
                }
                if (Domain.Get(currentModel, new QualifiedName(GetDomainName(xmlElement.Attributes.GetNamedItem("domain").Value))) == null)
                {
                    throw new ApplicationException("domain " + xmlElement.Attributes.GetNamedItem("domain").Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
        {
            foreach (XmlElement xmlElement in rootElement.SelectNodes(xpath))
            {
                if (xmlElement.Attributes.GetNamedItem(nameAttribute) == null || xmlElement.Attributes.GetNamedItem(basedOnAttribute) == null)
                {
                    continue;
                }

                // Fills basedOn only when it is empty and the name, converted by
                // GetAttributeReferenceFromDashedName, resolves to an attribute in the model; the
                // converted reference becomes the new value.
                if (String.IsNullOrEmpty(xmlElement.Attributes.GetNamedItem(basedOnAttribute).Value) && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, GetAttributeReferenceFromDashedName(xmlElement.Attributes.GetNamedItem(nameAttribute).Value)) != null)
                {
                    xmlElement.Attributes.GetNamedItem(basedOnAttribute).Value = GetAttributeReferenceFromDashedName(xmlElement.Attributes.GetNamedItem(nameAttribute).Value);
                    ConvertTypeToBasedOn(xmlElement, "basedOn", ObjClass.Attribute);
                    continue;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // The paths are absolute, so only level elements that are direct children of the
            // instance root are visited, and every selection passes false.
            foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
            }

            foreach (XmlNode xmlNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only tabs whose type is exactly "Tabular" pass true; every tab needs a type
                // attribute, or the read throws.
                if (xmlNode.Attributes.GetNamedItem("type").Value != "Tabular")
                {
                    ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
                    continue;
                }
                ConvertStandardActionPrintAndExcelToModes(xmlNode, true);
            }
        }

        #endregion
    }
}
