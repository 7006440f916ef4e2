/*
 * Rebuilds the XML layout of a panel's dynamic layout root node. GetLayout serializes the panel's
 * pattern element under a temporary "detail" element and sets the object's description from Title.
 * It then replaces the inner XML of each "layout" element with a root table that has a user region
 * row and an unused items row. When a user region already exists it is reused, after its data,
 * table, action and textblock names are mapped from their generation-time names to current ones;
 * otherwise a fresh region is built, with an empty grid for list layouts. The class also supplies
 * default event code, lookups of event child nodes, and validation that a UI elements child
 * exists.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes {
    using System;
    using System.IO;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Genexus.Common.Parts.UIControls;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Exception;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Parts;
    using Jalnora.Packages.Patterns.Objects;
    using GarmeLin.WorkWithDevices.Helpers;
    using GarmeLin.WorkWithDevices.Objects;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using Jalnora.Genexus.Common;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.Common.Properties;
    using System.Xml;
    using Jalnora.Common.Collections;
    using LanviRa.Utils;
    using System.Text;
    using Jalnora.Genexus.Common.Parts;
    using LanviRa.Resources;

    /// <summary>
    /// These attributes declare the four event methods and the control ids that the code below
    /// resolves through GetControlNameFromId. The RootTable and GridInnerTable name patterns carry
    /// an {InternalName} placeholder, unlike UserRegion, UnusedItemsSection and Grid.
    /// </summary>
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [ControlDef("UserRegion", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "UserRegion", true)]
    [ControlDef("RootTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "RootTable_{InternalName}", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "UnusedItemsSection", true)]
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "SDDynamicLayout", InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("GridInnerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "GridInnerTable_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ClientStart", true)]
    [ControlDef("Grid", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Grid", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator {
        /// <summary>
        /// Falls back to the base caption when Title is null or empty.
        /// </summary>
        public override string InternalCaption {
            get {
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;
                else
                    return Title;
            }
        }

        #region INodeGetDefaultValue Members
        /// <summary>
        /// Defers to the base resolvers first. Any property they cannot resolve raises
        /// SDPanelDesignerException with the property name and this node's Path, so this override
        /// never returns false.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        #endregion

        /// <summary>
        /// Validation passes only when a LayoutDefinitionUIElementsNode child exists.
        /// AppendUnusedControlsContent, GetCustomizableContentFields and UpdateLayoutNames all read
        /// that child.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output) {
            LayoutDefinitionUIElementsNode layoutComponentNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (layoutComponentNode == null) {
                output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializes the panel's pattern element in full-persistency format into a new "detail"
        /// root, giving GetLayout an XML tree it can edit through XPath. Expects
        /// FormDesignerPart.KBObject to be an SDPanel.
        /// </summary>
        private XmlDocument GetAbstractXML() {
            SDPanel wp = this.FormDesignerPart.KBObject as SDPanel;

            //WP
            XmlDocument doc = new XmlDocument();
            XmlElement rootNode = (XmlElement)doc.CreateElement("detail");
            wp.PatternPart.PanelElement.ToXml(rootNode, SerializationFormat.FullPersistency);
            doc.AppendChild(rootNode);

            return doc;
        }

        /// <summary>
        /// Returns the rebuilt panel element without the "detail" wrapper. As a side effect, it
        /// writes Title into the panel object's "description" property.
        /// </summary>
        public string GetLayout() {
            //WP
            XmlDocument doc = GetAbstractXML();

            SDPanel wp = this.FormDesignerPart.KBObject as SDPanel;
            wp.SetPropertyValue("description", this.Title);

            //Rebuild the content of every layout node
            foreach (XmlNode layoutNode in doc.SelectNodes("//layout")) {
                UpdateLayoutContent(layoutNode);
            }
            return doc.DocumentElement.InnerXml;
        }


        /// <summary>
        /// Builds a RootTable with two single-cell rows: the user region goes in the first row and
        /// the unused items section in the second. AppendDynamicLayoutContent must run first
        /// because it sets contentContainer, which AppendUnusedControlsContent then receives.
        /// contentContainer is null when no existing user region was found.
        /// </summary>
        private void UpdateLayoutContent(System.Xml.XmlNode layoutNode) {
            StringBuilder sb = new StringBuilder();

            XmlNode contentContainer;

            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            AppendDynamicLayoutContent(sb, layoutNode, out contentContainer);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, contentContainer);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());

            // Assigning InnerXml replaces every previous child of layoutNode. This includes the
            // original user region, whose OuterXml was already copied into sb.
            layoutNode.InnerXml = sb.ToString();
        }

        /// <summary>
        /// Opens one row for the unused items. Each direct child of the UI elements node that
        /// implements IDynamicLayoutDefinitionNode then appends its own content into that row, in
        /// child order, given the user region found earlier or null.
        /// </summary>
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer) {
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null)); // Anchor the container
            sb.Append(SDLayoutHelper.BeginTableRow());
            foreach (IDynamicLayoutDefinitionNode dynamicNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode)) {
                dynamicNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        public string UserRegionXpathSearchExpression {
            get { return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion")); }
        }

        /// <summary>
        /// Same pattern as above, matching a grid element by the resolved Grid name.
        /// </summary>
        public string GridXpathSearchExpression {
            get { return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid")); }
        }

        /// <summary>
        /// Takes one of two paths: reuse the layout's existing user region verbatim after renaming
        /// its controls, or emit a new skeleton. The out parameter receives the found region, or
        /// null when the skeleton is built.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node) {
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null) {
                UpdateLayoutNames(node);

                // For list layouts, a reused region must still contain the grid named from the
                // Grid id. Otherwise an exception names the expected grid instead of silently
                // emitting a list without one.
                if (this.LayoutType == DynamicLayoutTypeEnum.List && node.SelectNodes(GridXpathSearchExpression).Count == 0) {
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }
                sb.Append(node.OuterXml);
                return;
            }

            // Builds the fallback skeleton: a UserRegion table with one cell. For list layouts
            // that cell holds the Grid, which wraps a GridInnerTable with one empty row; other
            // layout types get an empty cell.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            if (this.LayoutType == DynamicLayoutTypeEnum.List) {
                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
                                                   false,
                                                   null,
                                                   true,
                                                   InvisibleModeEnum.CollapseSpace,
                                                   true,
                                                   null,
                                                   ShowSelectorEnum.PlatformDefault,
                                                   SelectionTypeEnum.PlatformDefault));
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndGrid());
            }

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// Edits the region in place, before its OuterXml is copied, so names recorded at the last
        /// generation are replaced by the nodes' current names. Names that match nothing are left
        /// unchanged. Returns early when there is no UI elements child.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node) {
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null)
                return;

            // Only data elements whose attribute refers to one of these last-generated variable
            // names are rewritten.
            List<string> generatedVariables = LastGeneratedVariables();

            // The XPath ".//data" starts at the user region, so only the data elements inside this
            // region are visited, not those in other layout
            // nodes.
            foreach (XmlNode attribute in node.SelectNodes(".//data")) {
                // Removes every '&', not only the leading one. For example, "&CustomerName" is
                // compared as "CustomerName", and a match writes back the matching variable node's
                // current name with a single "&" prefix.
                var attributeNameParsed = ((string)attribute.Attributes["attribute"].Value).Replace("&", "");
                if (generatedVariables.Contains(attributeNameParsed))
                    foreach (LayoutDefinitionVariableNode variable in SelectElements<LayoutDefinitionVariableNode>("//Variable")) {
                        if (attributeNameParsed == variable.GetVariableNameUsedInGenerationFromId("Variable")) {
                            attribute.Attributes["attribute"].Value = "&" + variable.GetVariableNameFromId("Variable");
                            break;
                        }
                    }
            }

            // Like the data loop, ".//table" searches only this user region. A table matching no
            // known node keeps its name.
            foreach (XmlNode name in node.SelectNodes(".//table")) {
                // Tables without a controlName are skipped. Attributes nodes are checked first,
                // and actions nodes only when none matched. Both kinds are looked up through the
                // "AttributesTable" control id.
                if (name.Attributes["controlName"] != null && name.Attributes["controlName"].Value != null) {
                    var controlNoReplace = name.Attributes["controlName"].Value;
                    bool wasFound = false;

                    foreach (var itemLDA in uiElements.GetChildrenByType<LayoutDefinitionAttributesNode>()) {
                        if (itemLDA.GetControlNameUsedInGenerationFromId("AttributesTable") == controlNoReplace) {
                            wasFound = true;
                            name.Attributes["controlName"].Value = itemLDA.GetControlNameFromId("AttributesTable");
                            break;
                        }
                    }

                    if (wasFound == false) {
                        foreach (LayoutDefinitionActionsNode itemLDA in uiElements.GetChildrenByType<LayoutDefinitionActionsNode>()) {
                            if (itemLDA.GetControlNameUsedInGenerationFromId("AttributesTable") == controlNoReplace) {
                                name.Attributes["controlName"].Value = itemLDA.GetControlNameFromId("AttributesTable");
                                break;
                            }
                        }
                    }
                }
            }

            // Applies the same rename to action elements through the "Action" control id; the
            // first matching node wins.
            foreach (XmlNode name in node.SelectNodes(".//action")) {
                if (name.Attributes["controlName"] != null && name.Attributes["controlName"].Value != null) {
                    var controlNoReplace = name.Attributes["controlName"].Value;

                    foreach (LayoutDefinitionActionNode itemLDA in uiElements.GetChildrenByType<LayoutDefinitionActionNode>()) {
                        if (itemLDA.GetControlNameUsedInGenerationFromId("Action") == controlNoReplace) {
                            name.Attributes["controlName"].Value = itemLDA.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }
            }

            // Applies the same rename to textblock elements through the "Textblock" control id.
            foreach (XmlNode name in node.SelectNodes(".//textblock")) {
                if (name.Attributes["controlName"] != null && name.Attributes["controlName"].Value != null) {
                    var controlNoReplace = name.Attributes["controlName"].Value;

                    foreach (LayoutDefinitionTextblockNode itemLDA in uiElements.GetChildrenByType<LayoutDefinitionTextblockNode>()) {
                        if (itemLDA.GetControlNameUsedInGenerationFromId("Textblock") == controlNoReplace) {
                            name.Attributes["controlName"].Value = itemLDA.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
            }
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// This node contributes no variables.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Load gets placeholder comment text only for list layouts and null otherwise. Start,
        /// ClientStart and Refresh always get a "// " line with the method type formatted in. Any
        /// other id is handled by the base class.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method) {
            switch (method.InternalId) {
                case "Load":
                    return (LayoutType == DynamicLayoutTypeEnum.List) ? "// " + string.Format("LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType) : null;
                case "Start":
                case "ClientStart":
                case "Refresh":
                    return "// " + string.Format("LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                default:
                    return base.GetMethod(method);
            }
        }

        /// <summary>
        /// Parses the source of the object's VirtualEventsPart into event lines and maps them to
        /// generated events. It returns the source of the first event whose InternalId equals
        /// eventId, or null when none matches.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId) {
            Dictionary<MethodDefAttribute, MethodCode> parsedEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>().Source));
            MethodDefAttribute def = parsedEvents.Keys.FirstOrDefault(d => d.InternalId == eventId);

            if (def != null) {
                return parsedEvents[def].Source;
            }
            return null;
        }

        /// <summary>
        /// Get the method parameters
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method) {
            // Returns null for every method.
            return null;
        }

        /// <summary>
        /// User parameters are never kept, for any method.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method) {
            return false;
        }

        #endregion

        /// <summary>
        /// Collects the InternalName of each direct child of the UI elements node, in child order;
        /// deeper descendants are not included.
        /// </summary>
        public override List<string> GetCustomizableContentFields() {
            List<string> fieldsThatCanBeCustomized = new List<string>();

            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children) {
                fieldsThatCanBeCustomized.Add(node.InternalName);
            }

            return fieldsThatCanBeCustomized;
        }

        /// <summary>
        /// Returns the first child of the events node that is a LayoutDefinitionEventNode with an
        /// equal MethodName, or null when none matches. Requires the events child to exist, unlike
        /// GetLayoutDefinitionEventNodes.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName) {
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode
                                                                                                 && (n as LayoutDefinitionEventNode).MethodName == methodName)
                                                                                                as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Returns an empty sequence when there is no events child. Otherwise it returns that
        /// child's LayoutDefinitionEventNode children, evaluated lazily.
        /// </summary>
        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes() {
            LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode == null ? Enumerable.Empty<LayoutDefinitionEventNode>() : eventsNode.Children.OfType<LayoutDefinitionEventNode>();
        }

        #region BaseDesignerNode Members

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId() {
            return 20787;
        }
        #endregion
    }
}
