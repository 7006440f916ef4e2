/*
 * Defines a grid node built on a dynamic layout, which hands most of its grid generation to its
 * LayoutContentNode child. The grid's variables, attributes, SDT variables and in-grid actions
 * come from that child's LayoutVariableNode and DynamicLayoutActionNode children. Each is filtered
 * against the layout definition's UI elements, matched by LayoutSlotName, and elements found under
 * AttributesNode children are added. The abstract web form, the selection summary, the extra Load
 * code and the selection styling code also read the content node. Many base-grid hooks are
 * switched off here by returning false, null, empty strings or empty collections, or by doing
 * nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Types;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Javascript;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Parts.WebForm;

using AxUtil = Jalnora.Elderen.Common.Helpers.AxUtility;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The node is registered as LayoutGrid, and its caption property is InternalName, which
    /// matches the InternalCaption override below.
    /// </summary>
    [NodeDefinition("LayoutGrid", false, typeof(Icons), "LayoutGrid", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override bool GenerateStandardActionsSubroutine()
        {
            // Reports that this grid has no standard actions subroutine, and
            // StandardActionSubroutineCode returns null to match.
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            return null;
        }

        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed grid
                // still shows a caption.
                return String.IsNullOrEmpty(InternalName)
                    ? base.InternalCaption
                    : InternalName;
            }
        }

        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                // The actions container is the ActionsNode directly under this grid, not one under
                // the content node.
                return GetChildByType<ActionsNode>();
            }
        }

        public override IContentPageProperties GetContentPageProperties()
        {            
            return GetChildByType<LayoutContentNode>();
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            LayoutContentNode contentNode = GetChildByType<LayoutContentNode>();
            if (contentNode != null)
            {
                // The abstract form is produced entirely by the content node, which gets the same
                // orders, conditions and row limit.
                return contentNode.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);                
            }

            // With no content node, generation fails with a WebPanelDesignerException naming this
            // grid by InternalCaption, rather than yielding an empty form.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, InternalCaption));                                  
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Only the abstract form above is produced, and the concrete grid form is always
            // empty.
            return string.Empty;
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode gridSummaryNode = null;
            LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();            
            gridSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)FormDesignerPart);
            // The summary name is derived from the grid's name, for example Grid1 gives
            // Grid1_SelectionSummary, and it is passed to SetNewInternalName on the form designer
            // part.
            gridSummaryNode.CandidateInternalName = InternalName + "_SelectionSummary";
            ((FormDesignerPart)FormDesignerPart).SetNewInternalName(gridSummaryNode);

            // The summary is rendered by dynamic layout and reuses the exact layout of the content
            // node, so its slots line up with the grid item's slots.
            gridSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;

            gridSummaryNode.DynamicLayout = layoutContent.DynamicLayout;

            // Only layout variables with a non-empty LayoutSlotName get a summary field, each
            // mapping the variable's InternalName to its slot. For example, variables A in slot
            // Title and B with no slot yield one field, for A.
            foreach (var lvNode in layoutContent.GetChildrenByType<LayoutVariableNode>().Where(lv => !String.IsNullOrEmpty(lv.LayoutSlotName)))
            {
                SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(gridSummaryNode, (FormDesignerPart)FormDesignerPart);
                summaryFieldNode.GridFieldName = lvNode.InternalName;                    
                summaryFieldNode.LayoutSlotName = lvNode.LayoutSlotName;                    
                gridSummaryNode.Children.Add(summaryFieldNode);
            }

            return gridSummaryNode;
        }

        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> res = new BaseCollection<IGridVariableNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    // The definition elements are read once and searched per variable by matching
                    // a definition's InternalName to the variable's LayoutSlotName, taking the
                    // first match.
                    var layoutDefinitionUIElements = content.GetLayoutDefinitionUIElements();

                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            var layoutDef = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            // A variable whose slot has no definition is kept, and one with a
                            // definition is kept only if UseInGridNavigation is set. For example,
                            // slot Title with no definition is included, while slot Price with
                            // UseInGridNavigation false is not.
                            if (layoutDef == null || layoutDef.UseInGridNavigation)
                            {
                                res.Add(node);
                            }

                        }
                    }

                    // Every Variable element anywhere beneath the content node's AttributesNode
                    // children is added too, cast to VariableNode.
                    foreach (var variableNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements(".//Variable")))
                    {
                        res.Add((VariableNode)variableNode);
                    }
                }

                return res;
            }
        }

        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> res = new BaseCollection<IGridAttributeNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layoutDefinitionUIElements = content.GetLayoutDefinitionUIElements();

                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            var layoutDef = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            // Same rule as for variables: attribute-sourced slots without a
                            // definition are included.
                            if (layoutDef == null || layoutDef.UseInGridNavigation)
                            {
                                res.Add(node);
                            }

                        }
                    }

                    // Attribute elements at any depth under the AttributesNode children are added
                    // after the layout variables.
                    foreach (var attributeNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements(".//Attribute")))
                    {
                        res.Add((AttributeNode)attributeNode);
                    }
                }

                return res;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> res = new BaseCollection<IInitialize>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layoutDefinitionUIElements = content.GetLayoutDefinitionUIElements();

                    foreach (var node in content.GetChildrenByType<DynamicLayoutActionNode>())
                    {
                        var layoutDef = (LayoutDefinitionActionNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                        // Unlike variables, an action is only included when its slot has a
                        // definition marked UseAsInGridAction, so an action without a definition
                        // is left out.
                        if (layoutDef != null && layoutDef.UseAsInGridAction)
                        {
                            res.Add(node);
                        }
                    }
                }
                

                return res;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            // This grid never handles order selection itself.
            return false;
        }

        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> res = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var layoutDefinitionUIElements = content.GetLayoutDefinitionUIElements();

                    foreach (var node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            var layoutDef = (LayoutDefinitionVariableNode)layoutDefinitionUIElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            // SDT variables are stricter than plain variables and attributes: a
                            // slot with no definition is left out, for example slot Items with no
                            // matching definition.
                            if (layoutDef != null && layoutDef.UseInGridNavigation)
                            {
                                res.Add(node);
                            }

                        }
                    }

                    // SDTVariable elements found anywhere under the AttributesNode children are
                    // always added, whatever the layout definitions say.
                    foreach (var attributeNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements(".//SDTVariable")))
                    {
                        res.Add((SDTVariableNode)attributeNode);
                    }
                }

                return res;
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {

        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // A nested grid never needs a grid key.
                if (IsNestedGrid)
                {
                    return false;
                }

                // A key is needed when any Action at any depth in the content node has Confirm set
                // to Conditional, or when new row selection is generated.
                return GetChildByType<LayoutContentNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Any()
                        || this.ShouldGenerateNewRowSelection();
            }
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {

        }

        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // A new empty list is returned on each call, so there are no multirow SDT variables.
            return new List<IGridVariableNode>();
        }

        public override ClassType Theme
        {
            get
            {
                // This grid has no theme of its own.
                return null;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {           
            LayoutContentNode cNode = GetChildByType<LayoutContentNode>();
            if (cNode != null)
            {
                // The layout's Load method source is taken from the content node and inserted into
                // this grid's load code.
                string codeToInsert = (string)cNode.GetStandardMethodSource("Load");
                // Source made only of whitespace counts as empty, so no marker lines are emitted
                // for it.
                if (!string.IsNullOrEmpty(codeToInsert.Trim()))
                {                        
                    sb.AppendLine();                        
                    // The inserted code is preceded by a blank line and sits between start and end
                    // marker lines that carry the layout's name from the model.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", cNode.DynamicLayout.GetName(FormDesignerPart.Model)));                    
                    sb.AppendLine(codeToInsert);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", cNode.DynamicLayout.GetName(FormDesignerPart.Model)));
                }                        
            }                
        }

        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {

        }

        internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
        {
            // Nothing is emitted unless the root WebFormNode's WebFormGenerator equals the enum's
            // default value.
            if((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
            {
                return;
            }
            LayoutContentNode cNode = GetChildByType<LayoutContentNode>();
            if (cNode != null)
            {
                // The root classes are read once and reused for both branches of the emitted If.
                IEnumerable<string> freeStyleClasses = cNode.GetFreeStyleGridItemRootClasses();
                // The emitted code branches on the ItemSelected variable, whose name comes from
                // GetVariableNameFromId.
                sb.AppendLine("If &" + GetVariableNameFromId("ItemSelected"));
                // Builds the class expression from the layout's root classes plus the selectable
                // and selected markers. For example, root classes ["Card"] give StyleClass:Card +
                // !" " + StyleClass:LanviRa_SelectableItem + !" " +
                // StyleClass:LanviRa_SelectedItem.
                sb.AppendLine(String.Format("{0}.Class = {1}", cNode.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", freeStyleClasses.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))));
                sb.AppendLine("Else");
                // The Else branch drops only LanviRa_SelectedItem. For example, root classes
                // ["Card"] give StyleClass:Card + !" " + StyleClass:LanviRa_SelectableItem, and no
                // root classes give just StyleClass:LanviRa_SelectableItem.
                sb.AppendLine(String.Format("{0}.Class = {1}", cNode.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", freeStyleClasses.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))));                
 
                sb.AppendLine("EndIf");
            }
            
        }        

        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // Runtime column selection produces no form for this grid, either concrete or
            // abstract.
            return string.Empty;
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 20894;
        }
    }
}
