/*
 * Rewrites pattern instance XML in place during an import, turning one layout of elements and
 * attributes into another. Each public method takes a whole instance document or a single node and
 * changes it through XPath selections, using the inherited helpers to move attributes, rename
 * elements and apply naming conventions. Within each method the calls are ordered so that later
 * XPath paths still match: attribute-level steps run before the elements they select by are
 * renamed. PostConversionConvertLink also checks the knowledge base model and logs a warning and
 * an instance error for each link whose web panel is not found.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Folds actions/action elements named Print and Excel into Report and Export attributes on
        /// a modes child. Any matching action sets its flag, and when several carry a condition the
        /// last one read wins. Every action must have a name attribute, because it is read without
        /// a null check.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode;
            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
            }

            //Export
            var addExport = false;
            var exportCondition = string.Empty;
            // The modes element is created and appended before the action scan, so AddStandardMode
            // always has a node to write to.
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            //Print
            var definePrint = false;
            var printCondition = string.Empty;

            var actions = objectNode.SelectNodes("actions/action");
            foreach (XmlNode action in actions)
            {
                if (action.Attributes["name"].Value == "Print")
                {
                    definePrint = true;
                    if (action.Attributes["condition"] != null)
                    {
                        printCondition = action.Attributes["condition"].Value;
                    }
                }
                else if (action.Attributes["name"].Value == "Excel")
                {
                    addExport = true;
                    if (action.Attributes["condition"] != null)
                    {
                        exportCondition = action.Attributes["condition"].Value;
                    }
                }
            }
            AddStandardMode(modesNode, "Report", definePrint, printCondition);
            AddStandardMode(modesNode, "Export", addExport, exportCondition);
        }
        /// <summary>
        /// Writes an attribute named after mode, set to "&lt;default&gt;" when hasMode is true and
        /// to "False" otherwise, and adds modeCondition only for a non-empty condition. For
        /// example, mode "Report" with hasMode true and condition "c" gives
        /// Report="&lt;default&gt;" and ReportCondition="c". XmlAttributeCollection.Append replaces
        /// an attribute of the same name, so a repeated call overwrites it rather than duplicating
        /// it.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            var modeAttr = modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
            {
                modeAttr.Value = "<default>";
            }
            else
            {
                modeAttr.Value = "False";
            }
            modesNode.Attributes.Append(modeAttr);
            if (condition != string.Empty)
            {
                var conditionAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                conditionAttr.Value = condition;
                modesNode.Attributes.Append(conditionAttr);
            }
        }
        /// <summary>
        /// The parameter elements are renamed to argument before their parent parameters becomes
        /// arguments, because the first three paths select through the parent's old name and would
        /// match nothing after that rename.
        /// </summary>
        public void ConvertLink(System.Xml.XmlDocument instanceFile)
        {
            ConvertTextAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            ConvertElementAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// For each link, looks up a web panel in currentModel named "H" followed by the converted
        /// webpanel value. When none exists, it logs a warning, records an instance error on the
        /// link's great-grandparent and points webpanel at _dummyWebPanelObject, so the
        /// naming-convention step still runs on every link. Each link must carry a webpanel
        /// attribute.
        /// </summary>
        public void PostConversionConvertLink(System.Xml.XmlDocument instanceFile)
        {
            foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + this.ConvertText(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    string errorMessage;

                    errorMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(errorMessage);
                    LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, errorMessage);
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }
                ConvertNamingConvention(linkNode, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// The same three steps run for selection, view and tab parameters. The domain value moves
        /// to basedOn first, because the naming-convention call reads basedOn and would find
        /// nothing before that move.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            ConvertElementAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertNamingConvention(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertTextAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            ConvertElementAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ConvertNamingConvention(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertTextAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            ConvertElementAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertNamingConvention(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertTextAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }
        public void ConvertAttributesAndVariables(System.Xml.XmlDocument instanceFile)
        {
            ConvertElementAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ConvertNamingConvention(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Attributes whose name starts with & become variable elements here, before the final
            // name-to-attribute step. That step selects //attribute, so it no longer picks these
            // up and the variables keep their name.
            RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            var variablesList = instanceFile.DocumentElement.SelectNodes("//attributes/variable");
            foreach (XmlNode variableNode in variablesList)
            {
                if (variableNode.Attributes["name"].Value.Contains("&"))
                {
                    // Drops the first character whenever the name contains &, so "&Total" becomes
                    // "Total".
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                }
                // Variables with a missing or empty value get no onLoadValue, and their name has
                // already been stripped above, so skipping them here loses nothing.
                if (variableNode.Attributes["value"] == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                {
                    continue;
                }
                XmlAttribute defaultAttr;
                // Copies value into a new onLoadValue attribute and leaves the value attribute in
                // place.
                defaultAttr = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                defaultAttr.Value = variableNode.Attributes["value"].Value;
                variableNode.Attributes.Append(defaultAttr);
            }
            ConvertElementAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ConvertNamingConvention(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            // Runs after every variable name has lost its & prefix.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }


        /// <summary>
        /// The orderAttribute elements are renamed to attribute only after the two attribute-level
        /// calls, whose //orderAttribute path would not match the renamed elements.
        /// </summary>
        public void ConvertOrderAttributes(System.Xml.XmlDocument instanceFile)
        {
            ConvertElementAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertNamingConvention(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }
        /// <summary>
        /// Each filterAttribute must carry saveState, name and Enable attributes, because all three
        /// are read without null checks.
        /// </summary>
        public void ConvertFilters(System.Xml.XmlDocument instanceFile)
        {
            var filtersNodes = instanceFile.DocumentElement.SelectNodes("//filterAttribute");
            foreach (XmlNode filter in filtersNodes)
            {
                // A saveState of "<default>" is made explicit as "True".
                if (filter.Attributes["saveState"].Value == "<default>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }
                if (filter.Attributes["saveState"].Value == "<defautl>")
                {
                    filter.Attributes["saveState"].Value = "True";
                }
                filter.Attributes["name"].Value = ConvertText(filter.Attributes["name"].Value);
                // Enable is lowercased before the comparison, so "False" and "FALSE" both add
                // readOnly="True". Any other value adds nothing.
                if (filter.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute filterReadOnly;
                    filterReadOnly = filter.OwnerDocument.CreateAttribute("readOnly");
                    filterReadOnly.Value = "True";
                    filter.Attributes.Append(filterReadOnly);
                }
                // Control info is converted filter by filter, before the document-wide domain and
                // naming passes below.
                ConvertFilterControlInfo(filter);
            }
            ConvertElementAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertNamingConvention(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // The container is renamed last because the previous call's path selects through the
            // filterAttributes name.
            RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }
        /// <summary>
        /// Does nothing when the filter has no controlInfo child. Otherwise it converts itemValues
        /// to itemValue and applies the attribute naming convention to itemValue and
        /// itemDescription, on that child only.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                ConvertElementAttribute(controlInfoNode, "itemValues", "itemValue");
                ConvertNamingConvention(controlInfoNode, "itemValue", ObjClass.Attribute);
                ConvertNamingConvention(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }
        }
    }
}
