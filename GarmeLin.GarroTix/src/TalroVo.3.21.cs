/*
 * Rewrites an XML pattern instance document in place, so that its parameters and variables match
 * the objects and data types held in currentModel. Each method selects nodes by XPath and edits
 * their attributes directly. ChangeVariableDefinition is the main path. It renames and trims the
 * variable attributes, then resolves each variable's SDT name against the model and converts it to
 * the matching data-type element. It then fills empty basedOn values and strips spaces from names.
 * The model lookups read currentModel, and names that turn out to be domains are recorded in
 * sdtConvertedToDomain.
 */
using System;
using System.Xml;
using Jalnora.Genexus.Common.Parts.DataSelector;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Biz;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Collections;
using System.Xml.Xsl;
using Jalnora.Common.Helpers;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Body;
using Jalnora.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Matching parameters have every "TrnMode" in their name replaced, so "TrnMode.Insert"
        /// becomes "SELDAZOTrnMode.Insert". Every selected parameter is expected to carry a name
        /// attribute.
        /// </summary>
        public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
        {
            foreach (XmlNode param in instanceFile.SelectNodes("//parameter"))
            {
                if (param.Attributes["name"].InnerText.StartsWith("TrnMode."))
                {
                    param.Attributes["name"].InnerText = param.Attributes["name"].InnerText.Replace("TrnMode", "SELDAZOTrnMode");
                }
            }
        }

        /// <summary>
        /// Parameters with an empty name get the two-character quoted empty string as their name.
        /// Like the method above, this reads the name attribute of every parameter.
        /// </summary>
        public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
        {
            foreach (XmlNode param in instanceFile.SelectNodes("//parameter"))
            {
                if (string.IsNullOrEmpty(param.Attributes["name"].InnerText))
                {
                    param.Attributes["name"].InnerText = "''";
                }
            }
        }

        public void ChangeVariableDefinition(XmlDocument instanceFile)
        {
            // The order of these steps matters. The domain attribute becomes basedOn before
            // basedOn is transformed, and sdt becomes SDT before SDT is trimmed and then read by
            // the loop below.
            ReplaceAttributeName(instanceFile.DocumentElement,
                "//variables/variable", "domain", "basedOn");
            ReplaceAttributeName(instanceFile.DocumentElement,
                "//variables/variable", "value", "onStartValue");
            TransformAttrValueIntoDataTypeXMLElement(instanceFile.DocumentElement,
                "//variables/variable", "basedOn", ObjClass.Domain);
            ReplaceAttributeName(instanceFile.DocumentElement,
                "//variables/variable", "sdt", "SDT");
            TrimNamespaceOnAttribute(instanceFile.DocumentElement,
                "//variables/variable", "name");
            TrimNamespaceOnAttribute(instanceFile.DocumentElement,
                "//variables/variable", "SDT");

            foreach (XmlNode node in instanceFile.SelectNodes("//variables/variable"))
            {
                // Each variable is expected to have an SDT attribute by now. An empty value leaves
                // the variable unresolved.
                string dataType = node.Attributes["SDT"].Value;
                if (!string.IsNullOrEmpty(dataType))
                {
                    // Lookups run in a fixed order, and the first match wins: a structured type by
                    // plain name, then one under GeneXus.Common, then a domain, then any object of
                    // that name.
                    if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(dataType)) != null)
                    {
                        TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "SDT", ObjClass.SDT);
                        TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "sdt");
                    }
                    else if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", dataType)) != null)
                    {
                        // The namespace is appended before conversion, so "Address" becomes
                        // "Address, GeneXus.Common".
                        node.Attributes["SDT"].Value = dataType + ", GeneXus.Common";
                        TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "SDT", ObjClass.SDT);
                        TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "sdt");
                    }
                    //Verify if it's a actually a domain
                    else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(dataType)) != null)
                    {
                        // The name is copied into basedOn and converted to a domain data type. It
                        // is also remembered in sdtConvertedToDomain.
                        node.Attributes["basedOn"].Value = dataType;
                        TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "basedOn", ObjClass.Domain);
                        sdtConvertedToDomain.Add(dataType);
                    }
                    else
                    {
                        // Neither a structured type nor a domain matched, so the name is looked up
                        // with no object class; an object found under that name that is not a
                        // transaction leaves the variable as it is.
                        object foundObject = this.currentModel.Objects.Get(new QualifiedName(dataType));
                        Transaction TRNBasedOn = foundObject as Transaction;
                        if (TRNBasedOn != null)
                        {
                            // Only transactions flagged as business components are converted. Any
                            // other transaction leaves the variable unchanged.
                            if (TRNBasedOn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
                            {
                                RenameAttributeWithPrefix((XmlElement)node, "SDT", "transaction");
                                TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "transaction", ObjClass.Transaction);
                                TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "businessComponent");
                            }
                        }
                        else if (foundObject == null)
                        {
                            string[] parsed;

                            // For a dotted name such as "Order.Item", only the part before the
                            // first dot is looked up. A match means the variable refers to an item
                            // of that structured type.
                            parsed = dataType.Split('.');

                            object sdtRef = currentModel.Objects.Get(new QualifiedName(parsed[0]));
                            // The cast expects any object found under GeneXus.Common with this
                            // name to be a structured type.
                            Jalnora.Genexus.Common.Objects.SDT cs = (Jalnora.Genexus.Common.Objects.SDT)currentModel.Objects.Get(new QualifiedName("GeneXus.Common", parsed[0]));
                            // The plain-name match takes precedence over the GeneXus.Common one.
                            // If neither is found, the variable is left as it is.
                            if (sdtRef != null)
                            {
                                RenameAttributeWithPrefix((XmlElement)node, "SDT", "sdtItem");
                                TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "sdtItem");
                            }
                            else
                            {
                                if (cs != null)
                                {
                                    node.Attributes["SDT"].Value = dataType + ", GeneXus.Common";
                                    RenameAttributeWithPrefix((XmlElement)node, "SDT", "sdtItem");
                                    TransformAttrValueIntoDataTypeXMLElement((XmlElement)node, "sdtItem");
                                }
                            }
                        }
                    }
                }
            }

            // This runs after the loop, so it only fills basedOn values that are still empty,
            // including ones the loop did not resolve.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement,
            "//variables/variable",
            "name",
            "basedOn");


            DeleteWhiteSpaceAtEndOfVariable((XmlElement)instanceFile.DocumentElement,
                "//variables/variable",
                "name");
        }

        /// <summary>
        /// Once a value ends with a space, every space in it is removed, not just the trailing
        /// ones. For example, "Cust Name " becomes "CustName". Elements without the attribute are
        /// skipped.
        /// </summary>
        public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement,
            string xpath, string property)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                if (element.Attributes[property] != null)
                {
                    if (element.Attributes[property].Value.EndsWith(" "))
                    {
                        element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", String.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Checks that each non-empty domain value, with its namespace trimmed, names an object in
        /// the model. Absent or empty values are skipped. The first missing domain throws an
        /// ApplicationException that names the domain and the XPath.
        /// </summary>
        public void ValidateDomainProperty(XmlElement rootElement, string xpath)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes["domain"] != null)
                {
                    if (string.IsNullOrEmpty(element.Attributes["domain"].Value))
                    {
                        continue;
                    }
                    object bo = this.currentModel.Objects.Get(new QualifiedName(TrimNamespaceOnType(element.Attributes["domain"].Value)));
                    if (bo == null)
                    {
                        throw new ApplicationException("domain " + element.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to elements that have a name attribute and an empty basedOn attribute.
        /// </summary>
        public void FixVariableBasedOnProperty(XmlElement rootElement,
            string xpath,
            string nameAttribute,
            string basedOnAttribute)
        {
            foreach (XmlElement element in rootElement.SelectNodes(xpath))
            {
                if (element.Attributes[nameAttribute] != null)
                {
                    if (element.Attributes[basedOnAttribute] != null)
                    {
                        if (string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
                        {
                            // The name is looked up with dashes removed. Only when that lookup
                            // finds a model item is the dash-free name copied into basedOn and
                            // converted to an attribute data type.
                            if (currentModel.GetItemFromFullyQualifiedName(removeAttributeDash(
                                   element.Attributes[nameAttribute].Value)) != null)
                            {
                                element.Attributes[basedOnAttribute].Value = removeAttributeDash(element.Attributes[nameAttribute].Value);
                                TransformAttrValueIntoDataTypeXMLElement(element, "basedOn", ObjClass.Attribute);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every selection under a level, and every tab in a level's view, is passed to the
        /// per-node overload.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/selection"))
            {
                this.ConvertStandardActionPrintAndExcelToModes(node, false);
            }

            foreach (XmlNode node in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Only tabs whose type is "Tabular" pass true. Every selected tab is expected to
                // have a type attribute.
                if (node.Attributes["type"].Value == "Tabular")
                {
                    this.ConvertStandardActionPrintAndExcelToModes(node, true);
                }
                else
                {
                    this.ConvertStandardActionPrintAndExcelToModes(node, false);
                }
            }
        }

    }
}
