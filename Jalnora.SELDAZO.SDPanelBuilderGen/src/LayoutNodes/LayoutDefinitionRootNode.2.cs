/*
 * Builds the generated layout XML for a dynamic SD panel and supplies its event code and variables
 * to the designer framework. GetLayout serializes the panel's element under a wrapper "detail"
 * element and copies Title into the panel description. It then rebuilds every <layout> element as
 * a root table with two rows. The first row holds the user region: either the existing customized
 * one, with control, variable and textblock names remapped to their current values, or a freshly
 * built default skeleton. The second row holds an unused-items section that the UI element
 * children fill in. Most lookups go through the LayoutDefinitionUIElementsNode child, and
 * validation requires that child to exist.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Parts.SDT.Attributes;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Methods;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.VariablesFill;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using GarmeLin.WorkWithDevices.Objects;
    using GarmeLin.WorkWithDevices.Parts;
    using Artech.Udm.Framework.Attributes.Edition;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml;
    using System.Text;
    using PackagesObjects = Artech.Packages.Patterns.Objects;

    /// <summary>
    /// The ControlDef ids listed here are the ones resolved through GetControlNameFromId below, and
    /// the MethodDef ids are the ones GetMethod switches on.
    /// </summary>
    [NodeDefinition("SDPanelDesignerDynamicLayout",
        IsExportable = false,
        InternalName = "SDDynamicLayout",
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [ControlDef("UnusedItemsSection", ControlType = ControlType_Enum.Embedded, VisibilityType = ControlVisibilityType_Enum.None)]
    [ControlDef("GridInnerTable", ControlType = ControlType_Enum.Embedded, Id = "GridInnerTable_{InternalName}", VisibilityType = ControlVisibilityType_Enum.None)]
    [ControlDef("RootTable", ControlType = ControlType_Enum.Embedded, Id = "RootTable_{InternalName}", VisibilityType = ControlVisibilityType_Enum.None)]
    [ControlDef("UserRegion", ControlType = ControlType_Enum.Embedded, VisibilityType = ControlVisibilityType_Enum.None)]
    [ControlDef("Grid", ControlType = ControlType_Enum.Embedded, VisibilityType = ControlVisibilityType_Enum.None)]
    [MethodDef("Start", VisibilityType = MethodVisibilityType_Enum.Public)]
    [MethodDef("Load", VisibilityType = MethodVisibilityType_Enum.Public)]
    [MethodDef("Refresh", VisibilityType = MethodVisibilityType_Enum.Public)]
    [MethodDef("ClientStart", VisibilityType = MethodVisibilityType_Enum.Public)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        /// <summary>
        /// Determines the value to show in the panels tree view. We override the <see cref="InternalCaption"/> with the <see cref="Title"/> 
        /// </summary>
        public override string InternalCaption
        {
            // An empty or null Title falls back to the base caption, so the tree never shows a
            // blank entry.
            get { return (!string.IsNullOrEmpty(this.Title)) ? this.Title : base.InternalCaption; }
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver is tried first; any property it cannot resolve throws instead of
            // returning false, so this override never returns false.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Validation fails with a single error when the UI elements child is absent; several
            // methods below dereference that child without a null check and rely on this rule.
            if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the document with abstract layout content, including UI elements.
        /// </summary>
        /// <returns></returns>
        private XmlDocument GetAbstractXML()
        {
            // Assumes the edited object is an SDPanel; the same cast is repeated in GetLayout.
            SDPanel panel = FormDesignerPart.KBObject as SDPanel;
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement detail = (XmlElement)xmlDoc.CreateElement("detail");
            // The panel element is serialized into the "detail" element before it is attached, so
            // the document's root is this wrapper.
            panel.PatternPart.PanelElement.ToXml(detail, PackagesObjects.SerializationFormat.Xml);
            xmlDoc.AppendChild(detail);

            return xmlDoc;
        }

        public string GetLayout()
        {
            #region Update SDPanel description
            // Get a copy of of default generated XML layout
            XmlDocument xmlDoc = this.GetAbstractXML();

            // Search for the <layout> elements whose content is rebuilt
            XmlNodeList detailsList = xmlDoc.SelectNodes("//layout");
            {
                SDPanel panel = FormDesignerPart.KBObject as SDPanel;
                // Setting the description is a side effect of every GetLayout call, not only of
                // saving.
                panel.SetPropertyValue("description", this.Title);
                foreach (XmlNode detailNode in detailsList)
                {
                    this.UpdateLayoutContent(detailNode);
                }
            }

            // Returning InnerXml drops the "detail" wrapper, leaving only the serialized panel
            // element.
            return xmlDoc.DocumentElement.InnerXml;
            #endregion
        }

        /// <summary>
        /// Updates/replaces UI content in the layout. 
        /// </summary>
        /// <param name="layoutNode"></param>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            // The result is RootTable → row 1 (user region) → row 2 (unused items); the user
            // region node found in row 1 is handed to row 2, and it is null when no customized
            // region existed.
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable")));

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            XmlNode node;
            // This must run while layoutNode still holds its old content, because the existing
            // user region is read from it here.
            AppendDynamicLayoutContent(sb, layoutNode, out node);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, node);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());

            // Replacing InnerXml discards the previous layout; anything not copied into sb above
            // is lost.
            layoutNode.InnerXml = sb.ToString();
        }

        /// <summary>
        /// Creates the layout section with unused fragments of layout definition (when the main layout is customized)
        /// </summary>
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            // The section collapses its space when made invisible, so it takes no room when empty
            // or hidden.
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), visible: true, invisibleMode: InvisibleModeEnum.CollapseSpace));
            sb.Append(SDLayoutHelper.BeginTableRow());
            // Only children implementing IDynamicLayoutDefinitionNode contribute, in child order,
            // and each receives the existing user region (possibly null) to compare against.
            foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        public string UserRegionXpathSearchExpression
        {
            // Relative XPath from the context node; for a resolved name X it yields
            // .//table[@controlName="X"].
            get { return String.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion")); }
        }

        public string GridXpathSearchExpression
        {
            // Same pattern for the grid control, used to check that a customized Grid region still
            // contains its grid.
            get { return String.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid")); }
        }

        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            // A customized user region is reused verbatim after renaming, so layout edits survive
            // regeneration; only when none is found is the default skeleton built.
            node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);
            if (node != null)
            {
                // Renaming runs before the grid check so the lookup sees names that match the
                // current GetControlNameFromId values.
                UpdateLayoutNames(node);

                // For Grid layouts the customized region must still contain the grid control; if
                // it has none, generation stops with an exception.
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
                return;
            }

            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            // Default skeleton: for Grid layouts the cell holds a grid wrapping an inner table
            // with one empty row; for any other layout type the cell stays empty.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"),
                    autoGrow: false, visible: true,
                    invisibleMode: InvisibleModeEnum.CollapseSpace,
                    enabled: true,
                    showSelector: ShowSelectorEnum.PlatformDefault,
                    selectionType: SelectionTypeEnum.PlatformDefault));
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
        /// Updates <paramref name="node"/> references to layout controls (@controlName in table elements)
        /// </summary>
        /// <remarks>
        /// This will allow rename of layout controls in design mode without causing problems:
        /// the controlName attribute should be updated to the new name (which could perhaps be
        /// cutomized) on generation of panel
        /// </remarks>
        /// <param name="node"></param>
        private void UpdateLayoutNames(XmlNode node)
        {
            // Without a UI elements child there are no nodes to map names against, so the region
            // is left unchanged.
            BaseDesignerNode root = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (root == null)
                return;
            // Only variables produced by the last generation are candidates for renaming; other
            // data references are kept as they are.
            List<string> tmpVars = base.LastGeneratedVariables();

            // Search for only <data> elements and update the references to <table> elements
            foreach (XmlNode dataNode in node.SelectNodes("//data"))
            {
                // Every "&" is stripped before comparing, e.g. "&Foo" becomes "Foo".
                string dataAttribute = (string)dataNode.Attributes["attribute"].Value.Replace("&", "");
                if (tmpVars.Contains(dataAttribute))
                    foreach (LayoutDefinitionVariableNode n in base.SelectElements<LayoutDefinitionVariableNode>("//Variable"))
                        if (dataAttribute == n.GetVariableNameUsedInGenerationFromId("Variable"))
                        {
                            dataNode.Attributes["attribute"].Value = "&" + n.GetVariableNameFromId("Variable");
                            break;
                        }
            }

            // Search for only <table> elements and update the references to attributes and actions tables
            foreach (XmlNode tableNode in node.SelectNodes("//table"))
                if (tableNode.Attributes["controlName"] != null && (string)tableNode.Attributes["controlName"].Value != null)
                {
                    string tablecontrolName = (string)tableNode.Attributes["controlName"].Value;
                    bool usedInAttributesTable = false;
                    foreach (LayoutDefinitionAttributesNode attributesNode in root.GetChildrenByType<LayoutDefinitionAttributesNode>())
                    {
                        if (tablecontrolName == attributesNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                        {
                            tableNode.Attributes["controlName"].Value = attributesNode.GetControlNameFromId("AttributesTable");
                            usedInAttributesTable = true;
                            break;
                        }
                    }
                    if (!usedInAttributesTable)
                    {
                        foreach (LayoutDefinitionActionsNode actionsNode in root.GetChildrenByType<LayoutDefinitionActionsNode>())
                        {
                            if (tablecontrolName == actionsNode.GetControlNameUsedInGenerationFromId("AttributesTable"))
                            {
                                tableNode.Attributes["controlName"].Value = actionsNode.GetControlNameFromId("AttributesTable");
                                break;
                            }
                        }

                    }
                }

            // Search for only <action> elements and update the references to <table> elements These are buttons
            foreach (XmlNode actionNode in node.SelectNodes("//action"))
                if (actionNode.Attributes["controlName"] != null && (string)actionNode.Attributes["controlName"].Value != null)
                {
                    string actioncontrolName = (string)actionNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionActionNode an in root.GetChildrenByType<LayoutDefinitionActionNode>())
                    {
                        if (actioncontrolName == an.GetControlNameUsedInGenerationFromId("Action"))
                        {
                            actionNode.Attributes["controlName"].Value = an.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }


            // Search for only <textblock> elements and update the reference to <textblock> elements These are static text
            foreach (XmlNode textblockNode in node.SelectNodes("//textblock"))
                if (textblockNode.Attributes["controlName"] != null && (string)textblockNode.Attributes["controlName"].Value != null)
                {
                    string tbcontrolName = (string)textblockNode.Attributes["controlName"].Value;
                    foreach (LayoutDefinitionTextblockNode tn in root.GetChildrenByType<LayoutDefinitionTextblockNode>())
                    {
                        if (tbcontrolName == tn.GetControlNameUsedInGenerationFromId("Textblock"))
                        {
                            textblockNode.Attributes["controlName"].Value = tn.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
        }
        #region IVariablesGenerator

        /// <summary>
        /// This node contributes no variables to the generated panel.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }
        #endregion
        #region IGenerateMethods implementation

        public override string GetMethod(MethodDefAttribute method)
        {
            // Start, Refresh and ClientStart always get a placeholder comment. Load gets one only
            // for Grid layouts and null otherwise. Any other id is left to the base class.
            switch (method.InternalId)
            {
                case "Refresh":
                case "Start":
                case "ClientStart":
                    return String.Format("// {0} - Code in this {1} will be included in the final Web Panel. You should delete these comments", "LanviRa", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        return String.Format("// {0} - Code in this {1} will be included in the final Web Panel. You should delete this comment", "LanviRa", method.MethodType);
                    return null;
                default:
                    return base.GetMethod(method);
            }
        }

        /// <summary>
        /// Gets the source for an standard SD event 
        /// </summary>
        /// <param name="eventId">id of the event</param>
        /// <returns>the source for the event </returns>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            // The object's VirtualEventsPart source is parsed into code fragments, and the base
            // class maps them to the generated events they belong to.
            BaseCollection<CodeFragment> virtualEventsPart = CodeFragment.GetParsedEventLines
            (
                this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source
            );
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(virtualEventsPart);
            // Returns the source of the first event whose InternalId equals eventId, or null when
            // none matches.
            MethodDefAttribute method = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            return (method != null) ? generatedEvents[method].Source : null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Generated methods take no parameters.
            return null;
        }



        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Returning false means user-edited parameters are not carried over for any method.
            return false;
        }
        #endregion

        #region IGetCustomizableContentFields implementation

        public override List<string> GetCustomizableContentFields()
        {
            // One entry per direct child of the UI elements node, holding its InternalName, in
            // child order; an empty child list gives an empty list.
            List<string> result = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                result.Add(node.InternalName);
            }
            return result;
        }
        #endregion
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification="Method makes sense because the set of events is build on demand")]
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Yields the first event child whose MethodName equals methodName, or null when none
            // matches or the first match is not a LayoutDefinitionEventNode.
            return GetChildByType<LayoutDefinitionEventsNode>()
                .Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }
        /// <summary>
        /// The start event, load event, ... everything that can be defined on the virtual section.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Method makes sense because the set of events is build on demand")]
        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // The null-conditional turns a missing events child into an empty sequence rather than
            // null, so callers can enumerate without checking.
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }
        /// <summary>
        /// Returns the help page associated to the current node
        /// </summary>
        /// <returns>A pageId</returns>
        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
