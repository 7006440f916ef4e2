/*
 * Converts pattern instance XML during import by rewriting nodes in place on the given documents.
 * The Print and Excel actions become Report and Export attributes on a modes element. Link,
 * selection, view, tab, attribute, variable, order and filter nodes have their property values
 * rewritten through the shared helper methods, with steps run in a fixed order because later steps
 * read attributes written by earlier ones. PostConversionConvertLink checks each link's web panel
 * against currentModel and logs a warning and an instance error when it is missing.
 */
using System;
using System.Xml;

using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;


namespace GarmeLin.GarroTix
{
    partial class TalroVo: PatternImportHelper
    {
        /// <summary>
        /// Reuses an existing modes child or appends a new one, then scans actions/action; every
        /// action must carry a name attribute. If two actions share a name, the later one's
        /// condition wins. Both modes are always written, as "&lt;default&gt;" when the action
        /// exists and "False" when it does not.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            bool hasPrint, hasExcel;
            string printCondition = string.Empty, excelCondition = string.Empty;
            modesNode = objectNode.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }
            hasExcel = false;
            hasPrint = false;
            printCondition = string.Empty;
            excelCondition = string.Empty;
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (string.Equals(actionNode.Attributes["name"].Value, "Excel"))
                {
                    hasExcel = true;
                    if (actionNode.Attributes["condition"] != null)
                        excelCondition = actionNode.Attributes["condition"].Value;
                }
                if (string.Equals(actionNode.Attributes["name"].Value, "Print"))
                {
                    hasPrint = true;
                    if (actionNode.Attributes["condition"] != null)
                        printCondition = actionNode.Attributes["condition"].Value;
                }
            }
            AddStandardMode(modesNode, "Report", hasPrint, printCondition);
            AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
        }

        /// <summary>
        /// Adds an attribute named after the mode, plus a mode+"Condition" attribute only when
        /// condition is non-empty. For example, mode "Export", hasMode true and condition "X"
        /// yields Export="&lt;default&gt;" and ExportCondition="X". Appending an attribute whose
        /// name already exists on modesNode replaces the old one, so calling this again for the
        /// same mode overwrites rather than duplicating.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute instanceAttribute;
            XmlAttribute conditionAttribute;
            instanceAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                instanceAttribute.Value = "<default>";
            }
            else
            {
                instanceAttribute.Value = "False";
            }
            modesNode.Attributes.Append(instanceAttribute);
            if (!string.Equals(condition, string.Empty))
            {
                conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttribute.Value = condition;
                modesNode.Attributes.Append(conditionAttribute);
            }
        }
        /// <summary>
        /// Runs parameter-level rewrites before the parameters-level one, so each argument value is
        /// already in its final form when the enclosing arguments block is built.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            ChangeNodePropertyInstanceNameToInstanceFullname(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            MoveImportedPropertyValueIntoQuestionMarkBlock(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            MoveImportedPropertyValueIntoQuestionMarkBlock(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }
        /// <summary>
        /// Meant to run after the link conversion, when each link's webpanel attribute still holds
        /// an instance name.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string htmlFileMissingMessage;
            foreach (XmlElement webpanel in instanceFile.SelectNodes("//link"))
            {
                // The lookup key is "H" followed by the webpanel value with RemoveColonAndTag
                // applied; a null result means no such web panel exists in the model.
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + RemoveColonAndTag(webpanel.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    htmlFileMissingMessage = "Link to web panel " + webpanel.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(htmlFileMissingMessage);
                    // The error is attached to the link's great-grandparent node, so the link must
                    // be nested at least three levels deep.
                    LogInstanceError((XmlNode)(webpanel.ParentNode.ParentNode.ParentNode), htmlFileMissingMessage);
                    // Replacing the value lets the KB object name conversion below run on every
                    // link, including those whose panel was not found.
                    webpanel.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }
                ChangeNodePropertyInstanceNameToKBObjectName(webpanel, "webpanel", ObjClass.WebPanel);
            }
        }
        /// <summary>
        /// Applies the same three steps to selection, view and tab parameters: the domain is turned
        /// into basedOn, basedOn is resolved to a Domain object name, and the parameter name is
        /// changed to the instance full name.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ChangeNodePropertyInstanceNameToInstanceFullname(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ChangeNodePropertyInstanceNameToInstanceFullname(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ChangeNodePropertyInstanceNameToInstanceFullname(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }
        /// <summary>
        /// Steps are ordered: variables are marked first by their leading "&amp;", then their names
        /// are stripped, then attribute names are resolved, and finally variable basedOn is fixed
        /// from the stripped names.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            XmlAttribute onLoadValue;
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            MoveImportedPropertyValueIntoQuestionMarkBlock(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips one leading "&", so "&Total" becomes "Total".
                if (attributeNode.Attributes["name"].Value.StartsWith("&"))
                {
                    attributeNode.Attributes["name"].Value = attributeNode.Attributes["name"].Value.Substring(1);
                }
                // A missing or empty value adds no onLoadValue; a non-empty value is copied into
                // onLoadValue and the original value attribute is kept.
                if (attributeNode.Attributes["value"] == null)
                    continue;
                if (string.IsNullOrEmpty(attributeNode.Attributes["value"].Value))
                    continue;
                onLoadValue = attributeNode.OwnerDocument.CreateAttribute("onLoadValue");
                onLoadValue.Value = attributeNode.Attributes["value"].Value;
                attributeNode.Attributes.Append(onLoadValue);
            }
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }
        /// <summary>
        /// Resolves each order attribute's name into an Attribute object name before wrapping the
        /// attributes of the order.
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            MoveImportedPropertyValueIntoQuestionMarkBlock(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Each filterAttribute must carry saveState, name and Enable attributes. The per-node
        /// fixes run before the domain and basedOn rewrites, so those rewrites see names already
        /// passed through RemoveColonAndTag.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            XmlAttribute  functionParameterAttributeValue;
            foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // A saveState of "<default>" becomes the explicit value "True".
                if (String.Equals(attributeNode.Attributes["saveState"].Value, "<default>"))
                {
                    attributeNode.Attributes["saveState"].Value = "True";
                }
                if (String.Equals(attributeNode.Attributes["saveState"].Value, "<defautl>"))
                {
                    attributeNode.Attributes["saveState"].Value = "True";
                }
                attributeNode.Attributes["name"].Value = RemoveColonAndTag(attributeNode.Attributes["name"].Value);
                // Enable is compared without regard to case, so "False" and "FALSE" also add
                // readOnly="True".
                if (String.Equals(attributeNode.Attributes["Enable"].Value.ToLower(), "false"))
                {
                    functionParameterAttributeValue = attributeNode.OwnerDocument.CreateAttribute("readOnly");
                    functionParameterAttributeValue.Value = "True";
                    attributeNode.Attributes.Append(functionParameterAttributeValue);
                }
                ConvertFilterControlInfo(attributeNode);
            }
            RemoveIdentificationFromNodePropertyName(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ChangeNodePropertyInstanceNameToKBObjectName(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // Runs last, after every filterAttribute has been rewritten.
            MoveImportedPropertyValueIntoQuestionMarkBlock(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }
        /// <summary>
        /// Handles only the first controlInfo child; a filter attribute without one is left
        /// unchanged.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode;
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            }
            else
            {
                return;
            }
            // Renames itemValues to itemValue before resolving it, so the following lookup finds
            // the renamed property.
            ChangeNodeName(controlInfoNode, "itemValues", "itemValue");
            ChangeNodePropertyInstanceNameToKBObjectName(controlInfoNode, "itemValue", ObjClass.Attribute);
            ChangeNodePropertyInstanceNameToKBObjectName(controlInfoNode, "itemDescription", ObjClass.Attribute);
        }
    }
}
