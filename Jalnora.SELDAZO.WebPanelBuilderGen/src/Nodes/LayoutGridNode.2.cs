/*
 * Makes a grid node whose content, navigation data and generated code all come from its
 * LayoutContentNode child. The abstract web form, content page properties and main grid view are
 * handed to that child, and a missing child makes the abstract form fail with a designer
 * exception. Each variable, attribute and SDT collection is rebuilt on every read in two steps.
 * First come the child's layout variables of the matching source whose layout slot allows grid
 * navigation. Then come the matching elements found under its AttributesNode children. Many
 * base-class generation hooks are overridden to write nothing, return empty text or return false,
 * while the load and selection hooks append text to the caller's StringBuilder.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Node type "LayoutGrid", which shows its internal name in the designer under the label "Name"
    /// and uses it as the caption.
    /// </summary>
    [NodeDefinition("LayoutGrid", false, "LayoutGrid", InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    class LayoutGridNode : BaseGridNode
    {
        #region Constructors

        /// <summary>
        /// Adds no state of its own; parent and designer part pass straight to BaseGridNode.
        /// </summary>
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #endregion

        #region Override methods

        public override bool GenerateStandardActionsSubroutine()
        {
            // Returning false means no standard-actions subroutine is generated for this grid, so
            // StandardActionSubroutineCode below returns null.
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            return null;
        }

        protected override IGridElementContent GetMainGridView()
        {
            // The layout content child acts as the grid's main view.
            return this.GetChildByType<LayoutContentNode>();
        }

        public override string InternalCaption
        {
            get
            {
                // The "as string" cast turns a non-string or empty InternalName into the base
                // caption. For example, a name "Orders" gives caption "Orders", while an empty
                // name falls back to base.InternalCaption.
                if (string.IsNullOrEmpty(this.InternalName as string))
                    return base.InternalCaption;
                else
                    return this.InternalName as string;
            }
        }

        public override ActionsNode ActionsNode
        {
            get
            {
                // Actions are read from a direct ActionsNode child on every access, not from
                // stored state.
                return GetChildByType<ActionsNode>();
            }
        }

        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<LayoutContentNode>();
        }

        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

            if (layoutContentNode != null)
            {
                // The layout content builds the whole abstract form from the same orders,
                // conditions and row limit.
                return layoutContentNode.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
            }
            // Reached only when no LayoutContentNode child exists; the message names the grid by
            // its caption.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Only the abstract form is produced for this grid; the concrete grid form is empty.
            return string.Empty;
        }

        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();
            // The candidate name is the grid name plus a suffix, so "Orders" proposes
            // "Orders_SelectionSummary". SetNewInternalName then sets the final name before any
            // other property is filled in.
            SelectionSummaryNode selectionSummaryNode = new SelectionSummaryNode(this, FormDesignerPart)
            {
                CandidateInternalName = this.InternalName + "_SelectionSummary"
            };

            this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);

            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;//As it's based onthe content we have to use the same dynamic layout as the one in the layout grid.

            selectionSummaryNode.DynamicLayout = layoutContentNode.DynamicLayout;
            // Only layout variables bound to a slot get a summary field. Each field keeps the
            // variable's internal name and its slot, so it renders in the same place as in the
            // grid layout.
            foreach (LayoutVariableNode layoutVariableNode in layoutContentNode.GetChildrenByType<LayoutVariableNode>().Where(lv => !string.IsNullOrEmpty(lv.LayoutSlotName)))
            {
                SelectionSummaryFieldNode sfn = new SelectionSummaryFieldNode(selectionSummaryNode, FormDesignerPart);
                sfn.GridFieldName = layoutVariableNode.InternalName;
                sfn.LayoutSlotName = layoutVariableNode.LayoutSlotName;

                selectionSummaryNode.Children.Add(sfn);
            }

            return selectionSummaryNode;
        }
        public override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // A new collection is built on every read, so changes to the children show up the
                // next time it is read.
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutContent = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            // The slot is looked up by matching a definition child's InternalName
                            // to the variable's LayoutSlotName. With no match the variable is kept
                            // (?? true); with a match it is kept only if UseInGridNavigation is
                            // set. The direct cast throws if the matching child is not a
                            // LayoutDefinitionVariableNode.
                            if (((LayoutDefinitionVariableNode)layoutContent.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
                                variables.Add(node);
                        }
                    }
                    // The ".//Variable" path collects Variable elements at any depth under each
                    // AttributesNode. They are added after the layout variables, so layout
                    // variables always come first.
                    IEnumerable<VariableNode> whiteboxVariableFatherNodes = layoutContentNode.GetChildrenByType<AttributesNode>()
                        .SelectMany(atts => atts.SelectElements<VariableNode>(".//Variable"));
                    foreach (VariableNode whiteboxVariableFatherNode in whiteboxVariableFatherNodes)
                    {
                        variables.Add(whiteboxVariableFatherNode);
                    }
                }
                return variables;
            }

        }
        public override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attributes = new BaseCollection<IGridAttributeNode>();
                LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutContent = layoutContentNode.GetLayoutDefinitionUIElements();
                    // When the layout definition is missing, layout attributes are skipped, but
                    // attributes under AttributesNode children are still added below.
                    if (layoutContent != null)
                    {
                        foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                        {
                            // Same slot rule as GridVariables: an unmatched slot counts as
                            // included and a matched slot needs UseInGridNavigation.
                            if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                            {
                                if (((LayoutDefinitionVariableNode)layoutContent.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
                                    attributes.Add(node);
                            }
                        }
                    }
                    IEnumerable<AttributeNode> whiteboxVariableFatherNodes = layoutContentNode.GetChildrenByType<AttributesNode>()
                        .SelectMany(atts => atts.SelectElements<AttributeNode>(".//Attribute"));
                    foreach (AttributeNode whiteboxVariableFatherNode in whiteboxVariableFatherNodes)
                    {
                        attributes.Add(whiteboxVariableFatherNode);
                    }

                }
                return attributes;
            }
        }

        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
                LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutContent = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (DynamicLayoutActionNode node in layoutContentNode.GetChildrenByType<DynamicLayoutActionNode>())
                    {
                        // Unlike the variable collections, an action with no matching definition
                        // slot is left out. An action is included only when its slot exists and is
                        // flagged UseAsInGridAction.
                        LayoutDefinitionActionNode lda = (LayoutDefinitionActionNode)layoutContent.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                        if (lda != null && lda.UseAsInGridAction)
                        {
                            inGridActions.Add(node);
                        }
                    }
                }
                return inGridActions;
            }
        }

        internal override bool HandlesOrderSelectionInGrid()
        {
            // The base class must handle order selection, since this grid reports that it does
            // not.
            return false;
        }

        public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

                if (layoutContentNode != null)
                {
                    LayoutDefinitionUIElementsNode layoutContent = layoutContentNode.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in layoutContentNode.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Only variables whose source is SDT are taken here. Plain variables go to
                        // GridVariables and attributes go to GridAttributes, so each layout
                        // variable lands in at most one collection.
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            if (((LayoutDefinitionVariableNode)layoutContent.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName))?.UseInGridNavigation ?? true)
                                variables.Add(node);
                        }
                    }
                    // SDTVariable elements under AttributesNode children are appended after the
                    // layout SDT variables.
                    IEnumerable<SDTVariableNode> whiteboxVariableFatherNodes = layoutContentNode.GetChildrenByType<AttributesNode>()
                        .SelectMany(atts => atts.SelectElements<SDTVariableNode>(".//SDTVariable"));
                    foreach (SDTVariableNode whiteboxVariableFatherNode in whiteboxVariableFatherNodes)
                    {
                        variables.Add(whiteboxVariableFatherNode);
                    }

                }
                return variables;
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // Do not generate anything.
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // Nested grids never generate a grid key, whatever actions or selection they have.
                if (IsNestedGrid)
                    return false;
                // A key is needed when any Action at any depth in the layout content has
                // Confirm="Conditional", or when new row selection is generated.
                return GetChildByType<LayoutContentNode>().SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any() || ShouldGenerateNewRowSelection();
            }
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            // No new check-all code is generated for this grid.
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {
            // LayoutGrid doesn't implement the concept of "std:GridSecurity"
            // Because of that, declarative and dynamic grids don't need to generate the [GridName]_Load event
        }

        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // A fresh empty list, so callers find no multirow SDT variables for this grid.
            return new List<IGridVariableNode>();
        }

        public override ClassType Theme
        {
            get
            {
                // LayoutGrid doesn't need the "Theme" property
                return null;
            }
            // Assigning a theme throws NotSupportedException, so callers may read Theme (always
            // null) but never set it.
            set
            {
                throw new NotSupportedException();
            }
        }

        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            // Inherit and generate the load code of the layout
            LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

            if (layoutContentNode != null)
            {
                // The layout's "Load" standard method source is cast to string and spliced into
                // the grid's load code.
                string loadMethod = (string)layoutContentNode.GetStandardMethodSource("Load");

                // Source that is empty or only whitespace adds nothing, not even the marker lines.
                if (!string.IsNullOrEmpty(loadMethod.Trim()))
                {
                    sb.AppendLine();
                    // The start and end marker lines name the layout by its model name, so the
                    // inserted block can be traced back to its layout.
                    sb.AppendLine($"//+ Code inherited form layout {layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)} start");
                    sb.AppendLine(loadMethod);
                    sb.AppendLine($"//- Code inherited form layout {layoutContentNode.DynamicLayout.GetName(FormDesignerPart.Model)} end");
                }
            }
        }

        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // Do not generate anything.
        }

        internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
        {
            LayoutContentNode layoutContentNode = this.GetChildByType<LayoutContentNode>();

            // Selection styling is generated only for the Cards web form generator; other
            // generators get nothing.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Cards)
            {
                if (layoutContentNode != null)
                {
                    IEnumerable<string> freeStyleClasses = layoutContentNode.GetFreeStyleGridItemRootClasses();
                    // The If tests the grid's "ItemSelected" variable, found by its id, so each
                    // item's root control class follows its own selection state.
                    sb.AppendLine("If &" + this.GetVariableNameFromId("ItemSelected"));
                    // When the item is selected the root control keeps its own classes plus the
                    // selectable and selected classes, joined with spaces. For example, classes A
                    // and B give StyleClass:A + !" " + StyleClass:B + !" " +
                    // StyleClass:LanviRa_SelectableItem + !" " +
                    // StyleClass:LanviRa_SelectedItem.
                    sb.AppendLine($"{layoutContentNode.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", freeStyleClasses.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))}");
                    // The Else branch keeps the selectable class but drops the selected class, so
                    // a deselected item loses only its highlight.
                    sb.AppendLine("Else");
                    sb.AppendLine($"{layoutContentNode.GetFreeStyleGridItemRootControlName()}.Class = {string.Join(" + !\" \" + ", freeStyleClasses.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))}");
                    sb.AppendLine("EndIf");
                }
            }
        }

        protected override string GetRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            // Do not generate anything.
            return string.Empty;
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            // Do not generate anything.
            return string.Empty;
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id returned for this node type.
            return 20894;
        }

        #endregion
    }
}
