/*
 * Rewrites pattern instance XML during an import by renaming elements and attributes and resolving
 * name references against the knowledge base. Print and Excel actions become Report and Export
 * attributes on a modes node, and link parameters become arguments. Selection, view, tab,
 * attribute, order and filter definitions get domain renamed to basedOn, and attributes whose
 * names start with "&" become variables. Most steps call helpers such as RenameAttributes,
 * RenameElements, NormalizeAttributes and ConvertReferences with XPath selectors, so each
 * attribute rename must run while the selector still matches the old element names.
 * PostConversionConvertLink checks each link's web panel in currentModel and swaps a missing one
 * for _dummyWebPanelObject.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            #region Implementation

            XmlNode modesNode;
            bool convertPrintToHasReportMode;
            bool convertExcelToHasExportMode;
            string printCondition;
            string excelCondition;

            // Both branches do the same thing: they reuse the object's modes child or create one
            // and append it, so later steps always have a node to write to.
            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }

            convertPrintToHasReportMode = false;
            convertExcelToHasExportMode = false;
            printCondition = string.Empty;
            excelCondition = string.Empty;
            foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
            {
                // Each action must have a name attribute. If several Print or Excel actions exist,
                // a later one's condition overwrites an earlier one's, but a later action without
                // a condition leaves it unchanged.
                if (action.Attributes["name"].Value == "Print")
                {
                    convertPrintToHasReportMode = true;
                    if (action.Attributes["condition"] != null)
                    {
                        printCondition = action.Attributes["condition"].Value;
                    }
                }
                else if (action.Attributes["name"].Value == "Excel")
                {
                    convertExcelToHasExportMode = true;
                    if (action.Attributes["condition"] != null)
                    {
                        excelCondition = action.Attributes["condition"].Value;
                    }
                }
            }
            // Example: a Print action with condition "X" and no Excel action give
            // Report="<default>", ReportCondition="X" and Export="False".
            AddStandardMode(modesNode, "Report", convertPrintToHasReportMode, printCondition);

            AddStandardMode(modesNode, "Export", convertExcelToHasExportMode, excelCondition);

            #endregion

            #region Documentation
            /// <summary>
            /// Converts Print and Excel to the new Import&Export modes: Report and Export
            /// </summary>
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            #region Implementation
            
            XmlAttribute modeAttribute;
            XmlAttribute modeAttributeCondition;

            // The mode name is used directly as the attribute name, for example Report, with
            // "<default>" meaning the mode is kept.
            modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
            modeAttribute.Value = "<default>";

            if (!hasMode)
            {
                modeAttribute.Value = "False";
            }

            // XmlAttributeCollection.Append replaces any attribute of the same name, so running
            // this twice for one mode overwrites the value and does not add a duplicate.
            modesNode.Attributes.Append(modeAttribute);

            // A condition attribute is only written when a condition was found. An empty string
            // means none.
            if (condition != string.Empty)
            {
                modeAttributeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeAttributeCondition.Value = condition;
                modesNode.Attributes.Append(modeAttributeCondition);
            }

            #endregion

            #region Documentation
            /// <summary>
            /// Adds the attribute of the standard mode Report or Export
            /// </summary>
            /// <param name = "modesNode" > Modes node that will have a new mode added </param>
            /// <param name = "mode" >Name of the mode that will be converted (Report or Export)</param>
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            #region Implementation
            // The name values are normalized before name is renamed to value, because the later
            // steps would no longer find a name attribute. Element renames come after the
            // attribute renames because their selectors depend on the old element names.
            // parameters is renamed last, since the parameter selector runs through it.
            NormalizeAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string errorDescription;

            #region Implementation
            foreach (XmlElement link in instanceFile.SelectNodes("//link"))
            {
                // The lookup uses "H" plus the normalized name. For webpanel "Customers" it looks
                // for a web panel named "H" followed by NormalizeName("Customers").
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + this.NormalizeName(link.Attributes["webpanel"].Value))) == null)
                {
                    errorDescription = "Link to web panel " + link.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(errorDescription);
                    // The error is attached to the link's great-grandparent, so each link must sit
                    // at least three levels deep.
                    LogInstanceError(link.ParentNode.ParentNode.ParentNode, errorDescription);
                    // The dummy web panel's name replaces the missing one so that ConvertReference
                    // below still resolves to an existing object.
                    link.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                ConvertReference(link, "webpanel", ObjClass.WebPanel);
            }
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            #region Implementation
            // For each of selection, view and tab, domain is renamed to basedOn before basedOn is
            // resolved as a Domain reference. ConvertReferences would find nothing under the old
            // attribute name.
            RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            NormalizeAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            NormalizeAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            NormalizeAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            #region Implementation
            // The domain rename and its resolution run before variables are split off, so
            // variables keep their converted basedOn.
            RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Only attribute elements whose name starts with "&" become variable elements. The
            // loop below then selects them under attributes.
            RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                XmlAttribute variableToRenameAttribute;

                // Substring(1) drops the first character. It only strips the marker when "&" comes
                // first, as in "&Count" becoming "Count".
                if (attribute.Attributes["name"].Value.Contains("&"))
                {
                    attribute.Attributes["name"].Value = attribute.Attributes["name"].Value.Substring(1);
                }

                // A non-empty value is copied into onLoadValue. The original value attribute stays
                // on the node.
                if ((attribute.Attributes["value"] != null) && !string.IsNullOrEmpty(attribute.Attributes["value"].Value))
                {
                    variableToRenameAttribute = attribute.OwnerDocument.CreateAttribute("onLoadValue");
                    variableToRenameAttribute.Value = attribute.Attributes["value"].Value;
                    attribute.Attributes.Append(variableToRenameAttribute);
                }
            }

            // Variables were renamed above and no longer match //attribute, so only real
            // attributes get name renamed to attribute and resolved as Attribute references.
            RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            ConvertReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            #region Implementation
            // The rename and resolution apply to every orderAttribute. Only the ones directly
            // under order are then renamed to attribute elements.
            RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            #region Implementation
            foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute enabledAttribute;

                // Each filterAttribute must carry saveState, name and Enable attributes. A missing
                // one makes the lookup return null and the member access fail. A saveState of
                // "<default>" becomes "True", and the next check does the same for a second
                // literal.
                if (filterAttribute.Attributes["saveState"].Value == "<default>")
                {
                    filterAttribute.Attributes["saveState"].Value = "True";
                }
                if (filterAttribute.Attributes["saveState"].Value == "<defautl>")
                {
                    filterAttribute.Attributes["saveState"].Value = "True";
                }

                // The filter name is rewritten in place with NormalizeName, before
                // FixVariableBasedOnProperty reads it below.
                filterAttribute.Attributes["name"].Value = this.NormalizeName(filterAttribute.Attributes["name"].Value);

                // The comparison ignores case, so "False" and "FALSE" also add readOnly="True".
                // The Enable attribute itself is left on the node.
                if (filterAttribute.Attributes["Enable"].Value.ToLower() == "false")
                {
                    enabledAttribute = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
                    enabledAttribute.Value = "True";
                    filterAttribute.Attributes.Append(enabledAttribute);
                }

                // Control info is converted per node inside the loop, before the bulk renames
                // below.
                ConvertFilterControlInfo(filterAttribute);
            }

            RenameAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            ConvertReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            // This selector still uses filter/filterAttributes, so it must run before the next
            // line renames that element to attributes.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
            #endregion
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            #region Implementation
            XmlElement controlInfo;
            // controlInfo is optional, and a filter without it is left unchanged. itemValues is
            // renamed to itemValue first so that ConvertReference finds it under the new name.
            // itemDescription is resolved as an Attribute reference as well.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                RenameAttribute(controlInfo, "itemValues", "itemValue");
                ConvertReference(controlInfo, "itemValue", ObjClass.Attribute);
                ConvertReference(controlInfo, "itemDescription", ObjClass.Attribute);
            }
            #endregion
        }
    }
}
