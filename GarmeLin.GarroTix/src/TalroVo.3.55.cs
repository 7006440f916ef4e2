/*
 * Rewrites pattern instance XML in place: each public method takes one part of an instance (action
 * modes, links, selection, view and tab parameters, attributes and variables, order attributes,
 * filters) and renames elements and attributes, turns names into object references, or adds
 * attributes. Most work is done by helpers inherited from PatternImportHelper, with call order
 * chosen so each later XPath still matches the names left by earlier steps.
 * PostConversionConvertLink differs from the rest: it checks links against the current model, and
 * swaps a missing web panel for a placeholder object and logs it.
 */
namespace GarmeLin.GarroTix
{
    using System.Xml;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Packages.Patterns.Custom;

    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Finds or creates the "modes" child of objectNode (both values of isTabular do this the
        /// same way), then scans actions/action and sets the Report and Export attributes on it.
        /// Each action must have a "name" attribute, or reading its Value throws. With several
        /// Print actions, the last condition read wins, and a later Print without a condition does
        /// not clear an earlier one.
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            bool hasExcel = false;
            bool hasPrint = false;
            string excelCondition = null;
            string printCondition = null;
            XmlNode actionNode = null;

            if (isTabular)
            {
                modesNode = (XmlNode)(objectNode.SelectSingleNode("modes"));
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = (XmlNode)(objectNode.SelectSingleNode("modes"));
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }

            hasExcel = false;
            hasPrint = false;
            printCondition = string.Empty;
            excelCondition = string.Empty;

            foreach (XmlNode actionNode_loopVariable in objectNode.SelectNodes("actions/action"))
            {
                actionNode = actionNode_loopVariable;
                switch (actionNode.Attributes["name"].Value)
                {
                    case "Print":
                        {
                            if (actionNode.Attributes["condition"] != null)
                            {
                                hasPrint = true;
                                printCondition = (string)(actionNode.Attributes["condition"].Value);
                            }
                            else
                            {
                                hasPrint = true;
                            }

                            break;
                        }

                    case "Excel":
                        hasExcel = true;
                        if (actionNode.Attributes["condition"] != null)
                        {
                            excelCondition = (string)(actionNode.Attributes["condition"].Value);
                        }

                        break;
                }
            }

            // Example: a single Print action with condition "X", and no Excel action, gives
            // Report="<default>" ReportCondition="X" Export="False".
            AddStandardMode(modesNode, "Report", hasPrint, printCondition);
            AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
        }

        /// <summary>
        /// Sets the mode attribute to "&lt;default&gt;" when the mode is present and "False"
        /// otherwise, and adds "&lt;mode&gt;Condition" only for a non-empty condition.
        /// XmlAttributeCollection.Append replaces an attribute of the same name, so calling this
        /// twice for a mode keeps the last value.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modeNode = null;
            XmlAttribute conditionNode = null;

            modeNode = (XmlAttribute)(modesNode.OwnerDocument.CreateAttribute(mode));
            if (hasMode)
            {
                modeNode.Value = "<default>";
            }
            else
            {
                modeNode.Value = "False";
            }

            modesNode.Attributes.Append(modeNode);

            if (condition != string.Empty)
            {
                conditionNode = (XmlAttribute)(modesNode.OwnerDocument.CreateAttribute(mode + "Condition"));
                conditionNode.Value = condition;
                modesNode.Attributes.Append(conditionNode);
            }
        }

        /// <summary>
        /// Names are converted while the attribute is still called "name". The parameter elements
        /// are renamed before their "parameters" parent, because the parameter XPath runs through
        /// "parameters" and would match nothing afterwards.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            UpdateObjectNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RenameXmlAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameXmlElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameXmlElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// For each link, builds "H" plus the converted webpanel name and looks for that web panel
        /// in currentModel. If none is found, it logs a warning and an instance error on the link's
        /// first great-grandchild node, which must exist. It then points the link at
        /// _dummyWebPanelObject, so the reference update that follows always has a target.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string warningMessage = default(string);
            foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + UpdateObjectName(((string)(linkNode.Attributes["webpanel"].Value)).ToString()))) == null)
                {
                    warningMessage = "Link to web panel " + ((string)(linkNode.Attributes["webpanel"].Value)).ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMessage);
                    LogInstanceError(linkNode.FirstChild.FirstChild.FirstChild, warningMessage);
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }

                UpdateObjectReference(linkNode, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Selection, view and tab parameters get the same three steps. "domain" is renamed first
        /// because the next call reads the attribute under its new name "basedOn".
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            RenameXmlAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            UpdateObjectReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateObjectNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            RenameXmlAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            UpdateObjectReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateObjectNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            RenameXmlAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            UpdateObjectReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateObjectNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// The order is needed: attributes whose name starts with "&amp;" become "variable"
        /// elements before "name" is renamed to "attribute". That way only real attributes are
        /// renamed and resolved as Attribute objects, and variables keep their "name".
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            XmlAttribute variableSdt = default(XmlAttribute);
            RenameXmlAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            UpdateObjectReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            RenameXmlElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                if (variableNode.Attributes["name"].Value.StartsWith("&"))
                {
                    // Strips the leading marker, e.g. "&Count" becomes "Count".
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                }

                if (variableNode.Attributes["value"] == null)
                {
                    continue;
                }

                // A non-empty "value" is copied into a new "onLoadValue" attribute, and "value"
                // itself is left in place. A missing or empty value adds nothing.
                if (!string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                {
                    variableSdt = (XmlAttribute)(variableNode.OwnerDocument.CreateAttribute("onLoadValue"));
                    variableSdt.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(variableSdt);
                }
            }

            RenameXmlAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            UpdateObjectReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// Name renaming and reference updates cover every orderAttribute, but only those directly
        /// under "order" are renamed to "attribute" elements.
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            RenameXmlAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            UpdateObjectReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameXmlElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Every filterAttribute must have "saveState", "name" and "Enable" attributes, or reading
        /// them throws.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // Both "<default>" and "<defautl>" are turned into "True"; any other saveState is
                // kept.
                if (filterNode.Attributes["saveState"].Value == "<default>")
                {
                    filterNode.Attributes["saveState"].Value = "True";
                }

                if (filterNode.Attributes["saveState"].Value == "<defautl>")
                {
                    filterNode.Attributes["saveState"].Value = "True";
                }

                filterNode.Attributes["name"].Value = UpdateObjectName(filterNode.Attributes["name"].Value);

                // The comparison ignores case, so "False" or "FALSE" also adds readOnly="True".
                // The Enable attribute is kept.
                if ((filterNode.Attributes["Enable"].Value.ToLower()) == "false")
                {
                    var readOnlyNode = (XmlAttribute)(filterNode.OwnerDocument.CreateAttribute("readOnly"));
                    readOnlyNode.Value = "True";
                    filterNode.Attributes.Append(readOnlyNode);
                }

                ConvertFilterControlInfo(filterNode);
            }

            RenameXmlAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            UpdateObjectReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            // FixVariableBasedOnProperty runs before the "filterAttributes" container is renamed,
            // because its XPath goes through that element name.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameXmlElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// "itemValues" is renamed to "itemValue" first, so that the following reference update
        /// finds the attribute under its new name.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            var controlInfoNode = (XmlElement)(filterAttributeNode.SelectSingleNode("controlInfo"));
            RenameNodeAttribute(controlInfoNode, "itemValues", "itemValue");
            UpdateObjectReference(controlInfoNode, "itemValue", ObjClass.Attribute);
            UpdateObjectReference(controlInfoNode, "itemDescription", ObjClass.Attribute);
        }
    }
}
