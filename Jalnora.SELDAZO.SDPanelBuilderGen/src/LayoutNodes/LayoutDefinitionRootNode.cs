/*
 * Builds the layout XML of the SDPanel from the dynamic layout definition. GetLayout serializes
 * the pattern's panel element and rewrites every layout element into a root table with two rows.
 * The first row holds the user region: either the region already in the XML, with its names
 * remapped from the last generation, or a new empty table that also gets a grid when the layout
 * type is Grid. The second row holds an unused-items section, where each UI element child adds a
 * cell unless its control already appears in the user region. The node also returns placeholder
 * event code, with Load only for Grid layouts, and reads back generated event source from the
 * virtual events part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Reflection;

using LanviRa.Resources;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    #region NodeDefinition
    // Declares an events child and a UI elements child, four application-defined methods and five
    // controls; the first argument of each ControlDef is the id that GetControlNameFromId
    // resolves, and the string pattern sets the generated control name.
    [NodeDefinition("SDPanelDesignerDynamicLayout", false, "SDDynamicLayout", InternalNameVisible = false, CaptionProperties = "Title")]
	[ChildDefinition(typeof(LayoutDefinitionEventsNode), false, true)]
	[ChildDefinition(typeof(LayoutDefinitionUIElementsNode), false, false)]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.ApplicationDefined, "Start", true)]
    [MethodDef("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.ApplicationDefined, "ClientStart", true)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.ApplicationDefined, "Refresh", true)]
    [MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.ApplicationDefined, "Load", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.Grid, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "Grid", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.GridInnerTable, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "GridInnerTable_{InternalName}", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.RootTable, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "RootTable_{InternalName}", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.UserRegion, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "UserRegion", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.UnusedItemsSection, ControlType_Enum.Any, ControlVisibilityType_Enum.GenerateAndClean, "UnusedItemsSection", true)]
    #endregion
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        // Ids passed to GetControlNameFromId; each must equal the first argument of one ControlDef
        // attribute on this class, or the lookup has no definition to resolve.
        public static class ControlsId
        {
            public const string UserRegion = "UserRegion";
            public const string Grid = "Grid";
            public const string GridInnerTable = "GridInnerTable";
            public const string UnusedItemsSection = "UnusedItemsSection";
            public const string RootTable = "RootTable";
        }

        public LayoutDefinitionRootNode(FormDesignerPart formDesignerPart)
            : base(formDesignerPart)
        {
        }

        public LayoutDefinitionRootNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(formDesignerPart)
        {
        }

        // Falls back to the base caption when Title is null or empty, so an untitled layout still
        // shows a caption.
        public override string InternalCaption { get { return (String.IsNullOrEmpty(this.Title)) ? base.InternalCaption : this.Title; } }

        // Any property the base cannot resolve raises SDPanelDesignerException with the property
        // name and this node's path, so this method never returns false.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
        }


        // The only check is that a UI elements child exists; several methods below dereference
        // that child without a null check.
        protected override bool InternalValidateData(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode layoutNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (layoutNode == null)
            {
                OutputError error = new OutputError(Messages.LayoutDefinitionMustContainComponents);
                output.Add(error);
                return false;
            }
            return true;
        }

        // Expects the KB object to be an SDPanel; otherwise the cast yields null and the ToXml
        // call throws. The panel is serialized in Web format under a new "detail" element that
        // acts only as a wrapper.
        private XmlDocument GetAbstractXML()
        {
            SDPanel pattern = this.FormDesignerPart.KBObject as SDPanel;
            XmlDocument xml = new XmlDocument();
            XmlElement pattern_content = xml.CreateElement("detail");
                        
            pattern.PatternPart.PanelElement.ToXml(pattern_content, SerializationFormat.Web);
            xml.AppendChild(pattern_content);
            
            return xml;
        }

        // Also sets the KB object's "description" property to Title as a side effect. It returns
        // the inner XML of the "detail" wrapper, so the wrapper element itself is not part of the
        // result.
        public String GetLayout()
        {
            XmlDocument xml = GetAbstractXML();
            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
            // "//layout" matches layout elements at any depth, so each one found is rebuilt
            // separately.
            foreach (XmlNode node in xml.SelectNodes("//layout"))
            {
                UpdateLayoutContent(node);
            }
            return xml.DocumentElement.InnerXml;
        }
        // Replaces the whole content of one layout element. The user region XML is copied into the
        // builder before InnerXml is overwritten, so edited content survives the replacement.
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.RootTable), null, null));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            XmlNode unusedControlNode;
            // The out node is the existing user region, or null when there is none. It must be
            // filled before the unused-controls row is built, because that row leaves out controls
            // already placed in it.
            AppendDynamicLayoutContent(sb, layoutNode, out unusedControlNode);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, unusedControlNode);
            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
            layoutNode.InnerXml = sb.ToString();
        }

        // Builds one table with a single row; each IDynamicLayoutDefinitionNode child decides for
        // itself whether to add a cell. The UI elements child is dereferenced directly, so a
        // layout without one throws here.
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.UnusedItemsSection), null, true, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.BeginTableRow());

            // Children that do not implement IDynamicLayoutDefinitionNode add nothing to the
            // unused section.
            foreach (BaseDesignerNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                var layoutPart = child as IDynamicLayoutDefinitionNode;
                layoutPart.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        // Relative XPath for a table with the current user region control name at any depth; for
        // example, a resolved name "UserRegion" gives .//table[@controlName="UserRegion"].
        public String UserRegionXpathSearchExpression
        {
            get
            {
                return String.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.UserRegion));
            }
        }

        // Same form as the user region query, but for a grid element named with the current Grid
        // control name.
        public String GridXpathSearchExpression
        {
            get
            {
                return String.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.Grid));
            }
        }
        // Reuses the user region found in the layout, or writes a new one when there is none; in
        // the second case the out node stays null.
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                // Renaming must happen before OuterXml is copied, otherwise the appended XML would
                // keep the names from the last generation.
                UpdateLayoutNames(node);
                // A Grid layout whose existing user region has no grid carrying the current Grid
                // control name is rejected with an exception instead of being generated without a
                // grid.
                if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new SDPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.Grid)));

                sb.Append(node.OuterXml);
            }
            else
            {
                // New skeleton: one table, row and cell. In a Grid layout the cell gets a grid
                // that wraps an inner table with one empty row.
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.UserRegion), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.Grid), false, null, true, InvisibleModeEnum.CollapseSpace, true));
                    
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(LayoutDefinitionRootNode.ControlsId.GridInnerTable), null, null));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());

                    sb.Append(SDLayoutHelper.EndGrid());
                }
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());                
            }
        }

        // Maps names from the last generation to the current ones, so a layout the user edited
        // keeps pointing at renamed variables and controls. The queries start with ".//", so they
        // search only the subtree of node, not the other layouts of the document.
        private void UpdateLayoutNames(XmlNode node)
        {
            // Without a UI elements child nothing is renamed and the XML is left as it is.
            BaseDesignerNode layoutUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (layoutUIElementsNode != null)
            {
                // Only data elements bound to a variable from the last generation are remapped;
                // other bindings are left untouched.
                List<string> includedVariablesInLayout = LastGeneratedVariables();

                foreach (XmlNode child in node.SelectNodes(".//data"))
                {
                    // Expects every data element to carry an "attribute" attribute. The "&" is
                    // stripped for the comparison, so "&A" is compared as "A".
                    String variableName = child.Attributes["attribute"].Value.Replace("&", "");
                    if (includedVariablesInLayout.Contains(variableName))
                    {
                        // The first variable node whose name from the last generation matches
                        // wins, and the binding is rewritten with the "&" prefix; for example,
                        // "&A" becomes "&B" when that node's variable is now named B.
                        foreach (var layoutDefVariable in SelectElements<LayoutDefinitionVariableNode>("//Variable"))
                        {
                            if (variableName == layoutDefVariable.GetVariableNameUsedInGenerationFromId(LayoutDefinitionVariableNode.VariablesId.Variable))
                            {
                                child.Attributes["attribute"].Value = String.Format("&{0}", layoutDefVariable.GetVariableNameFromId(LayoutDefinitionVariableNode.VariablesId.Variable));
                                break;
                            }
                        }
                    }
                }

                // Table names are matched against attributes nodes first and then against actions
                // nodes; a table with no match, such as the user region itself, keeps its name.
                foreach (XmlNode child in node.SelectNodes(".//table"))
                {
                    if (child.Attributes["controlName"] != null && child.Attributes["controlName"].Value != null)
                    {
                        String oldControlName = child.Attributes["controlName"].Value;
                        bool found = false;
                        foreach (LayoutDefinitionAttributesNode grid in layoutUIElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                        {
                            if (grid.GetControlNameUsedInGenerationFromId(LayoutDefinitionAttributesNode.ControlsId.AttributesTable) == oldControlName)
                            {
                                child.Attributes["controlName"].Value = grid.GetControlNameFromId(LayoutDefinitionAttributesNode.ControlsId.AttributesTable);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            foreach (LayoutDefinitionActionsNode grid in layoutUIElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                            {
                                if (grid.GetControlNameUsedInGenerationFromId(LayoutDefinitionAttributesNode.ControlsId.AttributesTable) == oldControlName)
                                {
                                    child.Attributes["controlName"].Value = grid.GetControlNameFromId(LayoutDefinitionAttributesNode.ControlsId.AttributesTable);
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Action elements are matched against each action node's Action control by its
                // name from the last generation; the first match is renamed and unmatched actions
                // stay as they are.
                foreach (XmlNode child in node.SelectNodes(".//action"))
                {
                    if (child.Attributes["controlName"] != null && child.Attributes["controlName"].Value != null)
                    {
                        String oldControlName = child.Attributes["controlName"].Value;
                        foreach (LayoutDefinitionActionNode action in layoutUIElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                        {
                            if (action.GetControlNameUsedInGenerationFromId(LayoutDefinitionActionNode.ControlsId.Action) == oldControlName)
                            {
                                child.Attributes["controlName"].Value = action.GetControlNameFromId(LayoutDefinitionActionNode.ControlsId.Action);
                                break;
                            }
                        }
                    }
                }

                // Textblocks are remapped the same way, using each textblock node's Textblock
                // control.
                foreach (XmlNode child in node.SelectNodes(".//textblock"))
                {
                    if (child.Attributes["controlName"] != null && child.Attributes["controlName"].Value != null)
                    {
                        String oldControlName = child.Attributes["controlName"].Value;
                        foreach (LayoutDefinitionTextblockNode textBlock in layoutUIElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (textBlock.GetControlNameUsedInGenerationFromId(LayoutDefinitionTextblockNode.ControlsId.Textblock) == oldControlName)
                            {
                                child.Attributes["controlName"].Value = textBlock.GetControlNameFromId(LayoutDefinitionTextblockNode.ControlsId.Textblock);
                                break;
                            }
                        }
                    }
                }
            }
        }

        // The root declares no variables of its own; each variable child generates its own.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        // Start, ClientStart and Refresh always get placeholder comment text. Load gets it only
        // when LayoutType is Grid and returns null otherwise. Any other id falls through to the
        // base.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {

                case "Start":
                case "ClientStart":
                case "Refresh":
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    {
                        if (LayoutType != DynamicLayoutTypeEnum.Grid)
                        {
                            return null;
                        }
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                    }
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the virtual events source into event lines and lets the base match them to method
        // definitions. Returns the source of the first definition whose InternalId equals eventId,
        // or null when none does; for example, "Load" yields the Load event code only if it is
        // present in that source.
        internal String GetStandardEventNameSourceFromId(string eventId)
        {
            var genexusEvents = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> eventsPartMethods = base.GetEventsPartGeneratedEvents(genexusEvents);
            var method = eventsPartMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (method == null)
                return null;

            return eventsPartMethods[method].Source;
        }


        #region Methods Parameters

        // No method gets parameters from this node.
        public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            return null;
        }

        // User-entered parameters are not kept for any method.
        public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
        {
            return false;
        }
        #endregion

        #region ICustomizableContent

        // Returns the InternalName of each UI elements child in child order; it throws if that
        // child is missing.
        public override System.Collections.Generic.List<string> GetCustomizableContentFields()
        {
            List<string> nodes = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                nodes.Add(node.InternalName);
            }
            return nodes;
        }
        #endregion ICustomizableContent


        // Returns the first event node whose MethodName equals methodName, or null. Unlike
        // GetLayoutDefinitionEventNodes, it throws when the events child is missing.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => (n is LayoutDefinitionEventNode) && ((n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
        }

        // Null-safe: a missing events child gives an empty sequence instead of null.
        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() 
                ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }
        
		public override int GetHelpPageId()
		{
			return 20787;
		}
    }
}
