/*
 * Generates grid code for a grid whose items come from a dynamic layout held in a single
 * LayoutContentNode child. The web form markup, the variable, attribute and SDT lists, the in-grid
 * actions, the Load code and the selection summary are all read from that child on each call. No
 * state is cached, so edits to the child show up on the next read. Members that need the content
 * throw WebPanelDesignerException when it is absent, while the collection properties return empty
 * collections instead. Several inherited features are turned off here by returning false, null or
 * empty strings, or by doing nothing, including standard actions, check-all, combo actions and
 * runtime column selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using ObjectDesigner.Languages.GX.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using ObjectDesigner.UI.GX.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelCodePartGenerators.WebForm;
using ObjectDesigner.Languages.GX.Common.Controls.TextBlockHandler;
using Jalnora.SELDAZO.WebPanelBuilderGen.SupportClass;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelCodePartGenerators.WebForm.NoDynamicMode;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node kind "LayoutGrid" and uses InternalName, shown under the label Name, as
    /// its caption property.
    /// </summary>
    [NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    internal class LayoutGridNode : BaseGridNode
    {
        public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        /// <summary>
        /// Returns false, and StandardActionSubroutineCode below returns null, so both agree that
        /// no standard actions subroutine is produced.
        /// </summary>
        public override bool GenerateStandardActionsSubroutine()
        {
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            return null;
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty; with InternalName
        /// "Grid1" the caption is "Grid1". This caption is the one quoted in the missing-content
        /// exceptions below.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }
        /// <summary>
        /// Looked up among the children on every read, with no caching.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get
            {
                return GetChildByType<ActionsNode>();
            }
        }
        /// <summary>
        /// The LayoutContentNode child itself supplies the content page properties, so this follows
        /// whichever content child is present.
        /// </summary>
        public override IContentPageProperties GetContentPageProperties()
        {
            return GetChildByType<LayoutContentNode>();
        }
        /// <summary>
        /// Passes orders, conditions and maxRows unchanged to the content child, which builds the
        /// markup. Without that child this throws, naming the grid by InternalCaption.
        /// </summary>
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            LayoutContentNode content = GetChildByType<LayoutContentNode>();
            if (content != null)
                return content.GetGridAbstractWebForm(webFormPart, orders, conditions, maxRows);
            else
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
        }
        /// <summary>
        /// The non-abstract web form is always empty, so only the abstract path above produces
        /// markup for this grid.
        /// </summary>
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            return string.Empty;
        }


        /// <summary>
        /// Builds a selection summary that mirrors the layout. It throws the same missing-content
        /// exception as GetGridAbstractWebForm before creating any node.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            LayoutContentNode contentNode = this.GetChildByType<LayoutContentNode>();
            if (contentNode == null)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));

            SelectionSummaryNode result = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
            // The summary name is derived from the grid's name: "Grid1" gives the candidate
            // "Grid1_SelectionSummary".
            result.CandidateInternalName = this.InternalName + "_SelectionSummary";
            // Runs only after CandidateInternalName is set, so it sees the candidate.
            this.FormDesignerPart.SetNewInternalName(result);
            result.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
            // The summary reuses the content's layout, so the slot names copied below refer to the
            // same layout.
            result.DynamicLayout = contentNode.DynamicLayout;

            // Only layout variables bound to a slot become summary fields; a variable whose
            // LayoutSlotName is null or "" is skipped. Each field refers back to its variable
            // through GridFieldName.
            foreach (LayoutVariableNode layoutVariable in contentNode.GetChildrenByType<LayoutVariableNode>().Where(lv => !String.IsNullOrEmpty(lv.LayoutSlotName)))
            {
                SelectionSummaryFieldNode newDescriptionField = new SelectionSummaryFieldNode(result, (FormDesignerPart)this.FormDesignerPart);
                newDescriptionField.GridFieldName = layoutVariable.InternalName;
                newDescriptionField.LayoutSlotName = layoutVariable.LayoutSlotName;
                result.Children.Add(newDescriptionField);
            }

            // The summary and its fields are returned without being added to this grid's children.
            return result;
        }

        /// <summary>
        /// Collects grid variables from two places in the content child: slot-bound layout
        /// variables and Variable elements nested under AttributesNode children.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> variableNodes = new BaseCollection<IGridVariableNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content!=null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Only Variable-sourced layout variables qualify. A variable is dropped
                        // only when its slot matches a LayoutDefinitionVariableNode whose
                        // UseInGridNavigation is false. A slot that is missing, or that matches
                        // some other element type, makes the as-cast yield null and the variable
                        // is kept.
                        if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            //default value when layout not found is true in order not to break compatibility
                            if ((uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName) as LayoutDefinitionVariableNode)?.UseInGridNavigation ?? true)
                            {
                                variableNodes.Add(node);
                            }
                        }
                    }
                    // Every Variable element at any depth under an AttributesNode is added with no
                    // navigation check, and the list is not deduplicated.
                    foreach (VariableNode variableNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<VariableNode>(".//Variable")))
                    {
                        variableNodes.Add(variableNode);
                    }
                }
                // The result is empty, not null, when there is no content child.
                return variableNodes;
            }
        }

        /// <summary>
        /// Same pattern as GridVariables, applied to Attribute-sourced layout variables and to
        /// Attribute elements under AttributesNode children.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> attributeNodes = new BaseCollection<IGridAttributeNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            // A missing or non-variable definition for the slot keeps the
                            // attribute, the same default as in GridVariables.
                            if ((uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName) as LayoutDefinitionVariableNode)?.UseInGridNavigation ?? true)
                            {
                                attributeNodes.Add(node);
                            }
                        }
                    }
                    foreach (AttributeNode attributeNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<AttributeNode>(".//Attribute")))
                    {
                        attributeNodes.Add(attributeNode);
                    }
                }
                return attributeNodes;
            }
        }
        /// <summary>
        /// Lists the layout's actions that the layout definition marks for use inside the grid.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (DynamicLayoutActionNode node in content.GetChildrenByType<DynamicLayoutActionNode>())
                    {
                        // The action is matched to its definition by slot name; a match of some
                        // other element type casts to null.
                        LayoutDefinitionActionNode layoutUIActionNode = (uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName) as LayoutDefinitionActionNode);

                        // Unlike the variable lists, an action with no matching
                        // LayoutDefinitionActionNode is left out, so UseAsInGridAction must be
                        // true.
                        if(layoutUIActionNode != null && layoutUIActionNode.UseAsInGridAction)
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
            return false;
        }


        /// <summary>
        /// Same pattern as GridVariables, applied to SDT-sourced layout variables and to
        /// SDTVariable elements under AttributesNode children.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> variableNodes = new BaseCollection<IGridSDTVariableNode>();

                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    LayoutDefinitionUIElementsNode uiElementsNode = content.GetLayoutDefinitionUIElements();
                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            if ((uiElementsNode.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName) as LayoutDefinitionVariableNode)?.UseInGridNavigation ?? true)
                            {
                                variableNodes.Add(node);
                            }
                        }
                    }
                    foreach (SDTVariableNode variableNode in content.GetChildrenByType<AttributesNode>().SelectMany(atts => atts.SelectElements<SDTVariableNode>(".//SDTVariable")))
                    {
                        variableNodes.Add(variableNode);
                    }
                }
                return variableNodes;
            }
        }

        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            return;
        }

        internal override bool NeedGenerateGridKey
        {
            get
            {
                // If I'm a nested grid, do nothing
                if (this.IsNestedGrid)
                {
                    // A nested grid never needs a grid key, even when it has conditional-confirm
                    // actions.
                    return false;
                }

                LayoutContentNode layout = GetChildByType<LayoutContentNode>();
                // A key is needed when any Action at any depth in the content has Confirm set to
                // "Conditional", or when new row selection applies. Without content only the
                // second test counts. The || short-circuits, so ShouldGenerateNewRowSelection is
                // not called when a conditional action is found.
                return ((layout != null && layout.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]").Any())
                         || this.ShouldGenerateNewRowSelection());
            }
        }

        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        internal override void LoadComboActions(StringBuilder sb)
        {
            return;
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            return new List<IGridVariableNode>();
        }

        /// <summary>
        /// There is no theme: reads give null and any assignment throws NotSupportedException.
        /// </summary>
        public override ClassType Theme
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Appends the layout's own Load method source into the grid's Load code.
        /// </summary>
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            LayoutContentNode layout = GetChildByType<LayoutContentNode>();
            String source = "";

            if (layout != null)
            {
                source = (string)layout.GetStandardMethodSource("Load");
                // Source that is empty or only whitespace adds nothing, not even the marker lines.
                if (!String.IsNullOrEmpty(source.Trim()))
                {
                    sb.AppendLine();
                    // The copied source is framed by start and end comment lines that carry the
                    // layout's name as resolved against the model.
                    sb.AppendLine("//+ Code inherited form layout " + layout.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
                    sb.AppendLine(source);
                    sb.AppendLine("//- Code inherited form layout " + layout.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");
                }
            }
        }

        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Emits code that switches each item's root control class on the ItemSelected variable. It
        /// emits this only when the root web form uses the AbstractLayout generator and a content
        /// child exists; otherwise nothing is appended.
        /// </summary>
        internal override void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
        {
            LayoutContentNode layout = null;
            IEnumerable<string> rootDivClases = null;

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
            {
                layout = GetChildByType<LayoutContentNode>();
                if (layout != null)
                {
                    rootDivClases = layout.GetFreeStyleGridItemRootClasses();
                    // Opens an If on the variable whose name comes from the "ItemSelected" id.
                    sb.AppendLine(
                        $"If &{GetVariableNameFromId("ItemSelected")}");
                    // Builds a space-joined class expression for a selected row. Each class gets a
                    // StyleClass: prefix, and the entries are joined with + !" " +. With root
                    // classes A and B the result is StyleClass:A + !" " + StyleClass:B + !" " +
                    // StyleClass:LanviRa_SelectableItem + !" " +
                    // StyleClass:LanviRa_SelectedItem, so the layout's own classes come
                    // before the selection markers.
                    sb.AppendLine(
                        string.Format("{0}.Class = {1}", layout.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", rootDivClases.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))));
                    // In the unselected branch LanviRa_SelectedItem is dropped: root classes A and
                    // B give StyleClass:A + !" " + StyleClass:B + !" " +
                    // StyleClass:LanviRa_SelectableItem.
                    sb.AppendLine("Else");
                    sb.AppendLine(
                        string.Format("{0}.Class = {1}", layout.GetFreeStyleGridItemRootControlName(), string.Join(" + !\" \" + ", rootDivClases.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))));
                    // Closes the If opened above, so the emitted block is always balanced.
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Runtime column selection produces no markup on either web form path.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        public override int GetHelpPageId()
        {
            return 20894;
        }
    }
}
