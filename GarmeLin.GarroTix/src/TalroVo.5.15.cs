/*
 * Rewrites a pattern instance XML document in place, converting older element and attribute
 * layouts into newer ones. Each public method handles one area: action lists become a modes
 * element, link parameters become arguments, and parameter, attribute, variable, order and filter
 * nodes get their domain, name and element names rewritten. Most steps call inherited helpers with
 * XPath selectors, and the order of those calls matters because later selectors and attribute
 * names depend on what earlier calls produced. PostConversionConvertLink is separate: it checks
 * link targets against the current model and falls back to a dummy web panel.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Scans the actions for ones named Print and Excel, then writes Report and Export flags
        /// onto the modes element, creating that element if it is missing. An action without a name
        /// attribute throws a NullReferenceException.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;

            bool hasExport = false;
            bool hasReport = false;
            string reportCondition = string.Empty;
            string exportCondition = string.Empty;
            foreach (XmlElement actionElem in objectNode.SelectNodes("actions/action"))
            {
                if(actionElem.Attributes["name"].Value.Equals("Print"))
                {
                    hasReport = true;
                    if (actionElem.Attributes["condition"] != null)
                        reportCondition = actionElem.Attributes["condition"].Value;
                    continue;

                }
                if (actionElem.Attributes["name"].Value.Equals("Excel"))
                {
                    hasExport = true;
                    if (actionElem.Attributes["condition"] != null)
                        exportCondition = actionElem.Attributes["condition"].Value;
                }
            }
            modesNode = objectNode.SelectSingleNode("modes");
            if (modesNode == null)
                modesNode = objectNode.AppendChild(objectNode.OwnerDocument.CreateElement("modes"));

            AddStandardMode(modesNode, "Report", hasReport, reportCondition);
            AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }
        /// <summary>
        /// Writes "&lt;default&gt;" when the mode is present and "False" when it is absent. For
        /// example, mode "Report" with condition "X&gt;0" adds Report="&lt;default&gt;" and
        /// ReportCondition="X&gt;0".
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modeAttr = modesNode.OwnerDocument.CreateAttribute(mode);

            if (hasMode)
            {
                modeAttr.Value = "<default>";
            }
            else
            {
                modeAttr.Value = "False";
            }
            
            // XmlAttributeCollection.Append removes any existing attribute with the same name, so
            // running this again replaces the earlier value instead of adding a duplicate.
            modesNode.Attributes.Append(modeAttr);

            // An empty condition adds no condition attribute at all.
            if (condition != string.Empty)
            {
                XmlAttribute conditionAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttr.Value = condition;
                modesNode.Attributes.Append(conditionAttr);
            }
        }

        public void ConvertLink(XmlDocument instanceFile)
        {
            // Variable names are converted while the attribute is still called "name", before the
            // next call passes "name" to be renamed to "value".
            this.ConvertVariableNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            this.RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            // Parameter elements are handled before their parent, so the
            // "//link/parameters/parameter" selector still matches at this point.
            this.RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            this.RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }
        public void PostConversionConvertLink(XmlDocument instanceFile) 
        {
            foreach (XmlElement linkElem in instanceFile.SelectNodes("//link"))
            {
                // The lookup adds the prefix "H" to the converted name. A null result means the
                // model has no matching web panel.
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + this.ConvertName(linkElem.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    string message;
                    message = "Link to web panel " + linkElem.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(message);
                    // The error is logged against the link's great-grandparent node.
                    LogInstanceError(linkElem.ParentNode.ParentNode.ParentNode, message);
                    // Replacing the name with the dummy panel's name gives the
                    // ConvertObjectReference call below a target it can resolve.
                    linkElem.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                ConvertObjectReference(linkElem, "webpanel", ObjClass.WebPanel);    
            }

        }
        /// <summary>
        /// The same three steps run for selection, view and tab parameters. The domain is renamed
        /// to basedOn before ConvertObjectReferences reads basedOn.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            this.RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            this.RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            this.RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            this.RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Only attribute elements whose name starts with "&" are selected here, and their
            // element name becomes "variable".
            this.RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            // For example, name="&Count" value="0" becomes name="Count" with onLoadValue="0". An
            // empty or missing value adds nothing.
            foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                if (node.Attributes["name"].Value.StartsWith("&"))
                    node.Attributes["name"].Value = node.Attributes["name"].Value.Substring(1);

                if (node.Attributes["value"] == null || string.IsNullOrEmpty(node.Attributes["value"].Value))
                    continue;

                XmlAttribute onLoadAttr = node.OwnerDocument.CreateAttribute("onLoadValue");
                onLoadAttr.Value = node.Attributes["value"].Value;
                node.Attributes.Append(onLoadAttr);
            }

            // This runs after the "&" elements were renamed, so the name-to-attribute rename and
            // the Attribute reference conversion work on the remaining attribute elements.
            RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

            this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            this.RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            this.ConvertObjectReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);

            // Only orderAttribute elements under an order element get the new element name, while
            // the first two calls cover every orderAttribute.
            this.RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttrNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // Both "<default>" and "<defautl>" are mapped to "True". A filter missing
                // saveState, name or Enable throws a NullReferenceException.
                if (filterAttrNode.Attributes["saveState"].Value.Equals("<default>"))
                {
                    filterAttrNode.Attributes["saveState"].Value = "True";
                }
                if (filterAttrNode.Attributes["saveState"].Value.Equals("<defautl>"))
                {
                    filterAttrNode.Attributes["saveState"].Value = "True";
                }

                filterAttrNode.Attributes["name"].Value = this.ConvertName(filterAttrNode.Attributes["name"].Value);
                // Enable="false" in any letter case adds readOnly="True". Other values leave the
                // filter editable.
                if (filterAttrNode.Attributes["Enable"].Value.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    XmlAttribute readOnlyAttr = filterAttrNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAttr.Value = "True";
                    filterAttrNode.Attributes.Append(readOnlyAttr);
                }

                ConvertFilterControlInfo(filterAttrNode);
            }

            RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertObjectReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            // This reads the names already converted in the loop and the basedOn attribute
            // produced by the rename two lines above.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            this.RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }
        /// <summary>
        /// Only the first controlInfo child is processed. A filter without one is left unchanged.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode = null;
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                ConvertItemList(controlInfoNode, "itemValues", "itemValue");
                ConvertObjectReference(controlInfoNode, "itemValue", ObjClass.Attribute);
                ConvertObjectReference(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }
        }

    }
}
