/*
 * Converts parts of an imported XML instance document in place, reading elements by XPath and
 * rewriting or adding attributes. The instance-level entry points (links, selection/view/tab
 * parameters, attributes and variables, order attributes, filters) each run a fixed series of
 * helper passes from the PatternImportHelper base on chosen selectors, some with a per-node loop
 * of their own. Within each method, passes on the same selector run in sequence, so a later pass
 * sees the attributes an earlier pass or loop left behind. The modes conversion works on one
 * object node and uses AddStandardMode for each of its two modes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Helpers;
using LanviRa.Common;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Architecture.Common.Services;
using static Jalnora.Genexus.Common.Expressions.Expressions;
using Jalnora.Genexus.Common.Objects.EditorsDefinition;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        /// <summary>
        /// Gathers any Print and Excel actions into a "modes" element. For example, a Print action
        /// with condition "X" and no Excel action gives Report="&lt;default&gt;",
        /// ReportCondition="X" and Export="False".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            // A missing "modes" child is created and appended, so the later appends always have a
            // target.
            XmlNode modesNode = objectNode.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            // Each flag stays false and each condition stays empty unless a matching action is
            // found.
            bool hasActionPrint = false, hasActionExcel = false;
            string conditionActionPrint = string.Empty, conditionActionExcel = string.Empty;
            // Every action must carry a name attribute, or the lookup below throws. With several
            // Print actions, the last one that has a condition supplies the condition.
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasActionPrint = true;
                    if (actionNode.Attributes["condition"] != null)
                        conditionActionPrint = (string)actionNode.Attributes["condition"].Value;
                }
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasActionExcel = true;
                    if (actionNode.Attributes["condition"] != null)
                        conditionActionExcel = (string)actionNode.Attributes["condition"].Value;
                }
            }

            // Report follows the Print action and Export follows the Excel action.
            AddStandardMode(modesNode, "Report", hasActionPrint, conditionActionPrint);
            AddStandardMode(modesNode, "Export", hasActionExcel, conditionActionExcel);
        }

        /// <summary>
        /// Writes one mode as an attribute named after the mode, plus an optional
        /// "&lt;mode&gt;Condition" attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute attr = modesNode.OwnerDocument.CreateAttribute(mode);
            XmlAttribute attrCondition;

            if (hasMode)
                attr.Value = "<default>";
            else
                attr.Value = "False";

            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // calling this twice for one mode leaves a single attribute.
            modesNode.Attributes.Append(attr);

            // An empty condition adds no condition attribute, so the mode keeps only its value.
            if (condition != string.Empty)
            {
                attrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                attrCondition.Value = condition;
                modesNode.Attributes.Append(attrCondition);
            }
        }

        /// <summary>
        /// Runs four passes over link parameters, first on each parameter's name, then on its
        /// value, then on the argument attribute, and finally on the parameters element itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            Post20GeneralParameterWithBasedOnChange(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            Post20FixParameters(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

            Post20FixParameters(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            Post20FixParameters(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            // Each link's webpanel attribute must name an existing web panel. The lookup uses the
            // qualified name "H" followed by GetNewName of the stored name.
            foreach (XmlElement element in instanceFile.SelectNodes("//link"))
            {
                string message = "";
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName("H" + GetNewName(element.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    message = "Link to web panel " + element.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(message);
                    LogInstanceError(element.ParentNode.ParentNode.ParentNode, message);
                    // When no web panel is found, the warning is logged, an error is attached to
                    // the link's great-grandparent node, and the name is replaced by
                    // _dummyWebPanelObject. This lets the pass below run on a valid name.
                    element.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }

                // This runs for every link, including the ones just redirected.
                Post20BasedOnChangeModel(element, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Applies the same three passes, in the same order, to selection, view and tab parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // The domain/basedOn pass comes before the Domain model pass, which reads basedOn on
            // the same selector.
            Post20FixParameters(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            Post20GeneralParameterWithBasedOnChange(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            Post20FixParameters(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            Post20GeneralParameterWithBasedOnChange(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            Post20FixParameters(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            Post20GeneralParameterWithBasedOnChange(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            Post20FixParameters(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // The XPath starts-with keeps only attribute elements whose name begins with "&".
            Post20FixParameters(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            // Strips a leading "&" from each variable name, so "&Count" becomes "Count". A
            // non-empty value is copied into a new onLoadValue attribute.
            foreach (XmlNode newVariableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                if (newVariableNode.Attributes["name"].Value.StartsWith("&"))
                    newVariableNode.Attributes["name"].Value = newVariableNode.Attributes["name"].Value.Substring(1);

                if (newVariableNode.Attributes["value"] != null)
                {
                    // An empty value only skips the onLoadValue step, because it is the last step
                    // of the loop.
                    if (string.IsNullOrEmpty(newVariableNode.Attributes["value"].Value))
                        continue;

                    XmlAttribute onloadValue = newVariableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    onloadValue.Value = newVariableNode.Attributes["value"].Value;
                    newVariableNode.Attributes.Append(onloadValue);
                }
            }

            // Runs after the variable loop, so the variables already carry their trimmed names
            // when FixVariableBasedOnProperty reads "name".
            Post20FixParameters(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            Post20FixParameters(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            // The final pass works on the argument attribute of orderAttribute elements nested
            // directly in order.
            Post20FixParameters(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Every filterAttribute must have saveState, name and Enable attributes, or the loop
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // A saveState of "<default>" becomes "True".
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                {
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }
                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                {
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                }

                // The name is rewritten through GetNewName before the basedOn pass at the end
                // reads "name".
                filterAttributeNode.Attributes["name"].Value = GetNewName(filterAttributeNode.Attributes["name"].Value);

                // The comparison ignores case, so "False" or "FALSE" both add readOnly="True". The
                // Enable attribute itself is left in place.
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute readonlyAttr = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readonlyAttr.Value = "True";
                    filterAttributeNode.Attributes.Append(readonlyAttr);
                }
                // Control info is converted for each filter in turn, after its own attributes have
                // been set.
                ConvertFilterControlInfo(filterAttributeNode);
            }

            Post20FixParameters(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            Post20BasedOnChangeModel(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

            // Runs last, on the filterAttributes container rather than on each filter.
            Post20FixParameters(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Handles only a direct controlInfo child. A filter without one is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement newControlNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

            if (newControlNode != null)
            {
                FixParameters(newControlNode, "itemValues", "itemValue");

                // Both the itemValue and itemDescription passes resolve against attributes in the
                // model.
                Post20BasedOnChangeModel(newControlNode, "itemValue", ObjClass.Attribute);
                Post20BasedOnChangeModel(newControlNode, "itemDescription", ObjClass.Attribute);
            }
        }
    }
}
