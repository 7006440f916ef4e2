/*
 * Builds the initialization part of a web panel's source as text lines appended to a
 * caller-supplied StringBuilder. It covers grid setup (standard actions, select-all checkbox
 * titles, reload flags and paging state), preselected multiple-selection items, and attribute
 * values. Each method walks the nodes of one kind in this form and emits statements that use
 * variable and subroutine names read from node parameters. Lines appear in the order the methods
 * are called. In attribute initialization, a master-detail form's SDT variables are created before
 * any attribute assignment.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {

        /// <summary>
        /// Emits the initialization for every grid from SelectGrids(). The lines for one grid stay
        /// together: region visibility updates, then type-specific lines, then the paging reset.
        /// </summary>
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach (BaseGridNode node in SelectGrids())
            {
                if (node is GridNode)
                {
                    // Region visibility updates are emitted only for a GridNode with an actions
                    // child that has at least one enabled standard action.
                    var actions = node.Children.OfType<ActionsNode>().FirstOrDefault();
                    if (actions != null && actions.GetEnabledStandardActions().Count() > 0)
                    {
                        node.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions.GetEnabledStandardActions());
                    }
                }

                // Grid types not handled below get no type-specific lines, but the paging block
                // after the switch still runs for them.
                BaseGridNode.GridType_Enum baseWebControlType = node.GetGeneratedWebGridType();

                switch (baseWebControlType)
                {
                    case BaseGridNode.GridType_Enum.WithBaseTable:

                        ActionsNode actionsNode = node.GetChildByType<ActionsNode>();
                        // The standard actions subroutine call is emitted only when the grid has
                        // an actions child.
                        if (node.Children.OfType<ActionsNode>().FirstOrDefault() != null)
                        {
                            sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("StandardActionsInitializationSubroutine"));
                        }


                        if (node is GridNode && node.ShouldIncludeRowSelection())
                        {
                            string itemSelected = node.GetParameterValueAsString("ItemSelected");
                            // If ItemSelected is "Sel", the emitted line starts with "&Sel.Title
                            // =". The title is checkbox markup whose onClick passes 'Sel' to
                            // checkallgrid.
                            sb.AppendLine(string.Concat(new string[] { "&", itemSelected, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", itemSelected, "'\" +  !');\" class=\"\" >'" }));
                            sb.AppendLineFormat("&{0}.TitleFormat = 1", itemSelected);
                        }
                        sb.AppendLineFormat("&{0} = True", node.GetParameterValueAsString("Reload"));
                        // RefreshGridPanelActions is called only if the XPath ".//Action/Event"
                        // finds at least one ActionNode under the actions child.
                        if (actionsNode != null && actionsNode.SelectElements<ActionNode>(".//Action/Event").Count() > 0)
                        {
                            sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("RefreshGridPanelActions"));
                        }
                        break;
                    case BaseGridNode.GridType_Enum.Combo:
                        // Combo grids emit their lines only when paging is enabled. Unlike
                        // base-table grids, they get the select-all title without checking
                        // ShouldIncludeRowSelection.
                        if (node.IsPagingEnabled())
                        {
                            if (node.Children.OfType<ActionsNode>().FirstOrDefault() != null)
                            {
                                sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("StandardActionsInitializationSubroutine"));
                            }
                            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{1}'\" +  !');\" class=\"\" >'", node.GetParameterValueAsString("ItemSelected"), node.GetParameterValueAsString("ItemSelected")));
                            sb.AppendLineFormat("&{0}.TitleFormat = 1", node.GetParameterValueAsString("ItemSelected"));

                        }
                        break;
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                        sb.AppendLine(string.Format("&{0} = True", node.GetParameterValueAsString("Reload")));
                        if (node.IsPagingEnabled())
                        {
                            // This sets the page to 1 unconditionally. It is followed by the
                            // guarded reset block below.
                            sb.AppendLine(string.Format("&{0} = 1", node.GetParameterValueAsString("CurrentPage")));
                        }
                        break;
                }

                if (node.IsPagingEnabled())
                {
                    // The emitted If block resets the paging state only when the current page
                    // variable is empty at run time. It sets the page to 1, HasNextPage to False
                    // and LoadCount to 0.
                    sb.AppendLineFormat("If &{0}.IsEmpty()", node.GetParameterValueAsString("CurrentPage"));
                    sb.AppendLineFormat("&{0} = 1", node.GetParameterValueAsString("CurrentPage"));
                    sb.AppendLine("&" + node.GetParameterValueAsString("HasNextPage") + "= False");
                    sb.AppendLine("&" + node.GetParameterValueAsString("LoadCount") + "= 0");
                    // Infinite-scrolling grids skip the call that updates the paging controls.
                    if (!node.IsInfiniteScrollingPaging())
                    {
                        sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("UpdatePagingControls"));
                    }
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Multiple Selection - Initializes the selected items so they are shown as selected in the grid when loaded
        /// </summary>
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // Each multiple selection node appends its own initialization, in the order
            // GetNodesByType returns them.
            foreach (MultipleSelectionNode multipleSelection in GetNodesByType<MultipleSelectionNode>())
                multipleSelection.AppendInitializationCode(sb);
        }

        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // Forms that are not master-detail get no new() lines. Their attribute nodes append
            // their initialization directly.
            if (this.IsMasterDetailForm())
            {
                this.InsertDefaultStructureInitializationForSDTArguments(sb);
            }

            foreach (AttributeNode attNode in GetNodesByType<AttributeNode>())
            {
                attNode.AppendInitializationCode(sb);
            }
        }
    
        // A master-detail form shows a record in an attributes section (master) together
        // with at least one grid (detail).
        private bool IsMasterDetailForm()
        {
            return GetNodesByType<AttributesNode>().Any() && SelectGrids().Any();
        }

        // Each attributes section reads its values from its SDT variable, so that variable gets a
        // new (default) structure before the attribute assignments that use it.
        private void InsertDefaultStructureInitializationForSDTArguments(StringBuilder sb)
        {
            foreach (AttributesNode attributesNode in GetNodesByType<AttributesNode>())
            {
                // If the SDTVariable id resolves to "Rec", this emits "&Rec = new()".
                sb.AppendLine("&" + attributesNode.GetVariableNameFromId("SDTVariable") + " = new()");
            }
        }
}
}
