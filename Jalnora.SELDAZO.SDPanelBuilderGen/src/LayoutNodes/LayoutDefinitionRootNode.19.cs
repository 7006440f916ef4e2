/*
 * Builds the layout XML for an SDPanel from a tree of designer nodes and supplies the event stubs
 * generated for it. GetLayout serializes the panel's pattern element, then rebuilds every layout
 * element as a root table. That table holds the user region in its first row and an unused-items
 * section in its second. If the layout already contains a user-made region, UpdateLayoutNames
 * first maps generated variable and control names back to the names chosen at design time. Most
 * members read the single LayoutDefinitionUIElementsNode child, and InternalValidateData is the
 * check that this child exists.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using static LanviRa.Resources.Resources;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using static LanviRa.Resources.Messages;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Diagnostics;
using System.Linq;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    /// <summary>
    /// The ids declared in these ControlDef attributes are the ones this class passes to
    /// GetControlNameFromId. The MethodDef ids Start, ClientStart, Refresh and Load are the ones
    /// that GetMethod handles itself.
    /// </summary>
    [ControlDef(ControlType_Enum.PANEL, ControlVisibilityType_Enum.Design, "UnusedItemsSection")]
    [ControlDef(ControlType_Enum.PANEL, ControlVisibilityType_Enum.Design, "UserRegion")]
	[SELDAZO.Common.CodeParseHelper.MethodDef(SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "Load")]
    [SELDAZO.Common.CodeParseHelper.MethodDef(SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "Refresh")]
    [SELDAZO.Common.CodeParseHelper.MethodDef(SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "ClientStart")]
    [ControlDef(ControlType_Enum.PANEL, ControlVisibilityType_Enum.Design, "RootTable", "RootTable_{InternalName}")]
    [ControlDef(ControlType_Enum.PANEL, ControlVisibilityType_Enum.Design, "GridInnerTable", "GridInnerTable_{InternalName}")]
    [ControlDef(ControlType_Enum.PANEL, ControlVisibilityType_Enum.Design, "Grid", "Grid")]
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDFlexibleLayout", typeof(Resources),
        CaptionProperties = "Title", InternalNameVisible = false)]
	[SELDAZO.Common.CodeParseHelper.MethodDef(SELDAZO.Common.CodeParseHelper.MethodType_Enum.EVENT, SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.PUBLIC, "Start")]
    internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null Title falls back to the base caption, so a node without a title
                // still shows some caption.
                if (string.IsNullOrEmpty(this.Title))
                    return base.InternalCaption;
                else
                    return this.Title;
            }
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Any property the base class cannot resolve is an error here rather than a false
            // result. The exception names the property and this node's Path.
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Several members below dereference this child without a null check, so they rely on
            // this validation having passed.
            if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new OutputError(LayoutDefinitionMustContainComponents));
                return false;
            }
            return true;
        }

        private XmlDocument GetAbstractXML()
        {
            // The designer's object is assumed to be an SDPanel; the cast with "as" gives null for
            // anything else, and the next dereference would then fail.
            SDPanel panel = FormDesignerPart.KBObject as SDPanel;
            XmlDocument tmpDoc = new XmlDocument();
            // A "detail" wrapper element becomes the document element, so GetLayout can return
            // only the serialized content inside it.
            XmlElement detailNode = (XmlElement)tmpDoc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(detailNode, Jalnora.Packages.Patterns.Objects.SerializationFormat.Xml);
            tmpDoc.AppendChild(detailNode);
            return tmpDoc;
        }

        public string GetLayout()
        {
            XmlDocument doc = GetAbstractXML();
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            // "//layout" matches layout elements at any depth, and each one is rewritten in place.
            IEnumerator layoutNodeEnumerator = doc.SelectNodes("//layout").GetEnumerator();
            try
            {
                while (layoutNodeEnumerator.MoveNext())
                {
                    XmlNode layoutNode = (XmlNode)(layoutNodeEnumerator.Current);
                    UpdateLayoutContent(layoutNode);
                }
            }
            finally
            {
                // This mirrors what foreach does with its enumerator: dispose it if it supports
                // IDisposable, even when an update throws.
                IDisposable disposable = layoutNodeEnumerator as IDisposable;
                if (disposable != null) { disposable.Dispose(); }
            }
            // InnerXml drops the "detail" wrapper added in GetAbstractXML.
            return doc.DocumentElement.InnerXml;
        }

        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            // The output has a fixed shape: RootTable, then row 1 with the user region, then row 2
            // with the unused-items section.
            StringBuilder sb = new StringBuilder();

            // Root table where the UI Elemetns are appended
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            // AppendDynamicLayoutContent sets this to the user-made region it found, or null if
            // there is none. It must run before AppendUnusedControlsContent, which receives this
            // node as its content container.
            XmlNode node = null;
            AppendDynamicLayoutContent(sb, layoutNode, out node);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, node);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());

            // set the generated XML into the layout node
            layoutNode.InnerXml = sb.ToString();

        }

        // The section table collapses its space when invisible. Each UI-element child that
        // implements IDynamicLayoutDefinitionNode writes its own unused-control markup into the
        // single row, in child order; other children are skipped.
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            // unused components report row
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true));
            sb.Append(SDLayoutHelper.BeginTableRow());
            // The container passed to each child may be null when the layout had no user-made
            // region.
            foreach (IDynamicLayoutDefinitionNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        /// <summary>
        /// XPath expression for UserRegion Table.
        /// </summary>
        public string UserRegionXpathSearchExpression => string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));

        /// <summary>
        /// XPath expression for Grid code.
        /// </summary>
        public string GridXpathSearchExpression => string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            // A table whose controlName matches the UserRegion control means the user has already
            // laid out the region, and that markup is reused.
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
            DynamicLayoutTypeEnum layoutType;
            if (node == null)
            {
                // use table
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                // With no user region, a Grid layout gets a grid holding an empty inner table with
                // one row. Other layout types leave the user-region cell empty.
                layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"),
                        false,
                        null,
                        true,
                        InvisibleModeEnum.CollapseSpace,
                        true,
                        null,
                        ShowSelectorEnum.PlatformDefault,
                        SelectionTypeEnum.PlatformDefault));
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable")));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());
                    sb.Append(SDLayoutHelper.EndGrid());
                }
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
            }
            else
            {
                // Use already created table from user
                UpdateLayoutNames(node);
                layoutType = this.LayoutType;
                // A reused region must contain the named grid when the layout type is Grid; a
                // missing grid is a hard error, not a regenerated one.
                if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                sb.Append(node.OuterXml);
            }
        }

        /// <summary>
        /// Updates variable names of layout variables in order to use the Names given at design time if they are different
        /// than the original variable names (from Gx Patterns).        
        /// </summary>
        /// <param name="node">Node where the updating process will start</param>
        private void UpdateLayoutNames(XmlNode node)
        {
            // Without a UI elements child there is nothing to map names against, so the region is
            // left unchanged.
            BaseDesignerNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null)
                return;
            // Only data elements whose variable appeared in the last generation are candidates for
            // renaming.
            List<string> glObjects = LastGeneratedVariables();
            // In XPath a path starting with "//" is evaluated from the document root, not from the
            // context node. So this and the later selections cover the whole document containing
            // node.
            IEnumerator nodeEnumerator = node.SelectNodes("//data").GetEnumerator();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)(nodeEnumerator.Current);
                    // Bound variables are written with a leading "&", so "&CustomerName" is
                    // compared as "CustomerName". Every data element is expected to have an
                    // "attribute" attribute; a missing one would throw here.
                    string generatedVarName = current.Attributes["attribute"].Value.Replace("&", "");
                    if (glObjects.Contains(generatedVarName))
                    {
                        // Each node matched by "//Variable" is cast directly, so any other node
                        // type there would throw an InvalidCastException.
                        foreach (BaseDesignerNode varNode in base.SelectElements("//Variable"))
                        {
                            LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)varNode;
                            if (generatedVarName == variableNode.GetVariableNameUsedInGenerationFromId("Variable"))
                            {
                                // The first variable whose generation-time name matches wins, and
                                // the "&" prefix is put back in front of the design-time name.
                                current.Attributes["attribute"].Value = "&" + variableNode.GetVariableNameFromId("Variable");
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = nodeEnumerator as IDisposable;
                if (disposable != null) { disposable.Dispose(); }
            }
            // Table control names are looked up among attributes nodes first, then among actions
            // nodes. Both kinds register their table under the "AttributesTable" id.
            nodeEnumerator = node.SelectNodes("//table").GetEnumerator();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)(nodeEnumerator.Current);
                    //Get Placeholders 
                    if (current.Attributes["controlName"] != null && current.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)(current.Attributes["controlName"].Value);
                        // Once an attributes node claims the name, the actions nodes are not
                        // searched, so a name shared by both resolves to the attributes node.
                        bool replaced = false;
                        foreach (LayoutDefinitionAttributesNode attributeNode in uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        {
                            if (attributeNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                            {
                                current.Attributes["controlName"].Value = attributeNode.GetControlNameFromId("AttributesTable");
                                replaced = true;
                                break;
                            }
                        }
                        if (!replaced)
                        {
                            foreach (LayoutDefinitionActionsNode actionsNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            {
                                if (actionsNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                                {
                                    current.Attributes["controlName"].Value = actionsNode.GetControlNameFromId("AttributesTable");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = nodeEnumerator as IDisposable;
                if (disposable != null) { disposable.Dispose(); }
            }
            // Action elements are mapped the same way, but only against single action nodes via
            // the "Action" id.
            nodeEnumerator = node.SelectNodes("//action").GetEnumerator();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)(nodeEnumerator.Current);
                    //Get Placeholders 
                    if (current.Attributes["controlName"] != null && current.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)(current.Attributes["controlName"].Value);
                        foreach (LayoutDefinitionActionNode actionNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        {
                            if (actionNode.GetControlNameUsedInGenerationFromId("Action") == controlName)
                            {
                                current.Attributes["controlName"].Value = actionNode.GetControlNameFromId("Action");
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = nodeEnumerator as IDisposable;
                if (disposable != null) { disposable.Dispose(); }
            }
            // Textblocks follow the same pattern through the "Textblock" id; names with no match
            // keep their generated value.
            nodeEnumerator = node.SelectNodes("//textblock").GetEnumerator();
            try
            {
                while (nodeEnumerator.MoveNext())
                {
                    XmlNode current = (XmlNode)(nodeEnumerator.Current);
                    //Get Placeholders 
                    if (current.Attributes["controlName"] != null && current.Attributes["controlName"].Value != null)
                    {
                        string controlName = (string)(current.Attributes["controlName"].Value);
                        foreach (LayoutDefinitionTextblockNode textblockNode in uiElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (textblockNode.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                            {
                                current.Attributes["controlName"].Value = textblockNode.GetControlNameFromId("Textblock");
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                IDisposable disposable = nodeEnumerator as IDisposable;
                if (disposable != null) { disposable.Dispose(); }
            }
        }

        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            // This root node adds no variables to the panel's variables part.
            return Enumerable.Empty<FormVariable>();
        }

        public override string GetMethod(SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            string internalId = method.InternalId;
            // These three events always get a placeholder comment, whatever the layout type.
            if (internalId == "Start" || internalId == "ClientStart" || internalId == "Refresh")
            {
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }
            else if (internalId == "Load")
            {
                // Load gets a stub only for Grid layouts. A null result for other layouts means no
                // Load code is produced from this node.
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                }
                return null;
            }
            else
            {
                // Any other method id falls through to the base class.
                return base.GetMethod(method);
            }
        }

        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            // The virtual events part's source is parsed into event lines, and
            // GetEventsPartGeneratedEvents groups them by event definition.
            var eventCodeDictionary = GetEventsPartGeneratedEvents(SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts
                .Get<VirtualEventsPart>().Source));

            var eventDefinition = eventCodeDictionary.Keys.FirstOrDefault(def => def.InternalId == eventId);

            // A missing event gives null; otherwise the source text of the matching event
            // definition is returned.
            return eventDefinition == null ? null : eventCodeDictionary[eventDefinition].Source;
        }

        public string GetMethodParameters(SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            // No method declared by this node has parameters.
            return null;
        }

        public bool KeepUserParameters(SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            // User-supplied parameters on these methods are not kept.
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            List<string> controlNames = new List<string>();

            // This dereferences the UI elements child without a null check, so it depends on
            // validation. Field names come back in child order.
            foreach (BaseDesignerNode child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                controlNames.Add(child.InternalName);
            }
            return controlNames;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // The events child is dereferenced directly here, unlike in
            // GetLayoutDefinitionEventNodes. A missing method name gives null, and only the first
            // node with a matching MethodName is returned.
            return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode layoutDefinitionEventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();

            // A tree without an events child yields an empty sequence instead of throwing.
            if (layoutDefinitionEventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            // Children of other types are filtered out before the cast, so the sequence never
            // contains nulls.
            return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
