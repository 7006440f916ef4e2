/*
 * Rewrites a pattern instance's XML in place during import, with one method per kind of node.
 * ConvertStandardActionPrintAndExcelToModes reads the Print and Excel entries in an object's
 * action list and uses AddStandardMode to write them as Report and Export attributes on that
 * object's modes element. The other Convert methods select nodes by XPath over the whole document
 * and pass them to helpers inherited from PatternImportHelper, in a fixed order for each kind of
 * node. PostConversionConvertLink reads the inherited currentModel and _dummyWebPanelObject to
 * check each link target against the knowledge base.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state of its own; anything it reads beyond its arguments comes from
    /// PatternImportHelper.
    /// </summary>
    class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Scans only the direct actions/action children of objectNode. It always writes both the
        /// Report and the Export attribute, whether or not a matching action was found.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode;
            bool hasReportMode = false;
            bool hasExportMode = false;
            string reportModeCondition =string.Empty;
            string exportModeCondition = string.Empty;
            // A modes element is created when none exists, so AddStandardMode always has a node to
            // write to.
            modesNode = objectNode.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }
            XmlNodeList actions = objectNode.SelectNodes("actions/action");
            foreach (XmlNode action in actions)
            {
                // The name attribute is read without a null check, so each action is expected to
                // carry one. If there are several Print actions, any of them sets the flag, and
                // the last one that has a condition supplies that condition.
                if (action.Attributes["name"].Value.Equals("Print"))
                {
                    hasReportMode = true;
                    if (action.Attributes["condition"]!=null)
                        reportModeCondition = action.Attributes["condition"].Value;
                }
                if (action.Attributes["name"].Value.Equals("Excel"))
                {
                    hasExportMode = true;
                    if (action.Attributes["condition"] != null)
                        exportModeCondition = action.Attributes["condition"].Value;
                }
            }
            // Example: one Print action with condition "A" and no Excel action yields
            // Report="<default>", ReportCondition="A" and Export="False".
            AddStandardMode(modesNode, "Report", hasReportMode, reportModeCondition);
            AddStandardMode(modesNode, "Export", hasExportMode, exportModeCondition);
        }
        /// <summary>
        /// Writes the mode attribute as "&lt;default&gt;" when the mode is present and as "False"
        /// otherwise. A condition attribute, named after the mode plus "Condition", is added only
        /// when the condition is non-empty. XmlAttributeCollection.Append replaces an existing
        /// attribute of the same name, so repeated calls on one modes node leave a single attribute
        /// per name.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode,string condition)
        {
            XmlAttribute modesAttribute;
            XmlAttribute modeConditionAttribute;
            modesAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                modesAttribute.Value = "<default>";
            }
            else
            {
                modesAttribute.Value = "False";
            }
            modesNode.Attributes.Append(modesAttribute);
            if (String.Equals(condition,string.Empty)==false)
            {
                modeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeConditionAttribute.Value = condition;
                modesNode.Attributes.Append(modeConditionAttribute);
            }
        }
        /// <summary>
        /// The path "//link/parameters/parameter" still contains the parameters step, so the three
        /// calls that use it run before the call on "//link/parameters".
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            RenameObjectInNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            FixParmameterValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }
        
        /// <summary>
        /// For each link, the target web panel is looked up in currentModel under "H" followed by
        /// AdjustVariableName of the webpanel attribute. For example, a webpanel of "Orders" is
        /// checked under "H" plus the adjusted "Orders".
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string warningMessage;
            foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + AdjustVariableName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    warningMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMessage);
                    // The error is logged against the node three levels above the link.
                    LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, warningMessage);
                    // An unresolved link is pointed at the dummy web panel's name. RenameObject
                    // then runs on every link, whether it was redirected or not.
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                RenameObject(linkNode, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Runs the same three helper calls, in the same order, for selection, view and tab
        /// parameters: domain is mapped to basedOn, basedOn is renamed as a Domain object, and then
        /// the name attribute is renamed.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            FixParmameterValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            RenameObject(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameObjectInNodes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            FixParmameterValue(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            RenameObject(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameObjectInNodes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            FixParmameterValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            RenameObject(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameObjectInNodes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Attributes whose name starts with "&amp;" are passed to RenameNodes as variable before
        /// the loop, so the loop's "//attributes/variable" path can reach them. The attribute
        /// passes at the end then run on the "//attribute" path.
        /// </summary>
        public void  ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            XmlAttribute xmlAttribute;

            FixParmameterValue(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            RenameObject(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            RenameNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips the leading ampersand, so "&Count" becomes "Count" before
                // FixVariableBasedOnProperty reads the name.
                if (attributeNode.Attributes["name"].Value.StartsWith("&"))
                {
                    attributeNode.Attributes["name"].Value = attributeNode.Attributes["name"].Value.Substring(1);
                }
                // A non-empty value is copied into a new onLoadValue attribute; the original value
                // attribute stays in place.
                if (attributeNode.Attributes["value"] != null)
                {
                    if (!string.IsNullOrEmpty(attributeNode.Attributes["value"].Value))
                    {
                        xmlAttribute = attributeNode.OwnerDocument.CreateAttribute("onLoadValue");
                        xmlAttribute.Value = attributeNode.Attributes["value"].Value;
                        attributeNode.Attributes.Append(xmlAttribute);
                    }
                }
            }
            FixParmameterValue(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            RenameObject(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            FixParmameterValue(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            RenameObject(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Each filterAttribute is expected to have saveState, name and Enable attributes, which
        /// are read without null checks. After the edits to each node, the domain and basedOn
        /// passes run, then FixVariableBasedOnProperty, and finally the filterAttributes container
        /// is passed to RenameNodes.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            XmlAttribute readOnlyAttribute;
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // The default save state is made explicit as "True".
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                {
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }
                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                {
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }
                filterAttributeNode.Attributes["name"].Value = AdjustVariableName(filterAttributeNode.Attributes["name"].Value);
                // The Enable test ignores case, so "False" and "FALSE" both add readOnly="True";
                // the Enable attribute itself is kept.
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyAttribute.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyAttribute);
                }
                ConvertFilterControlInfo(filterAttributeNode);
            }
            FixParmameterValue(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            RenameObject(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameNodes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Does nothing when the filter has no controlInfo child. Otherwise it calls
        /// MergeChildNodesInList with itemValues and itemValue, then passes itemValue and
        /// itemDescription to RenameObject as Attribute objects.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode;
            controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                MergeChildNodesInList(controlInfoNode, "itemValues", "itemValue");
                RenameObject(controlInfoNode, "itemValue", ObjClass.Attribute);
                RenameObject(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }            
        }
    }
}
