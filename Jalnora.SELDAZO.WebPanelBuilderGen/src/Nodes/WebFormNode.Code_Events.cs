/*
 * Builds the source text of a web form's events by putting together code taken from the form's
 * layout template, its dynamic layouts and its grids. Method text from the layout is split on "//+
 * marker" … "//-" blocks. Blocks for grids, filters, filter layouts and action regions are
 * resolved once per grid against that grid's layout code. The unconditional helper passes the same
 * markers through a parser and emits the text the parser is left holding. Dynamic layouts add
 * their own source for an event inside start and end marker comments, and the Start event gets
 * server date assignments followed by each grid's own start code. Each helper only appends to the
 * StringBuilder the caller passes in, so the caller's call order decides the order of the
 * generated code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, MethodDef and VariableDef attributes pair an id with a generated name, and
    // code in this class looks names up by id, as AppendStartEventGridInitializationCode does for
    // ServerDateVariable and ServerNowVariable. Ids and names differ in places
    // (ContextualHelpControlsList maps to ControlsList, SelectedByDefault to
    // GridColumnSelectedByDefault), so lookups must use the id and not the name. Several
    // VariableDef names carry an {InternalName} placeholder.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
    // The web form's children: the form holds the same content as a tab (TabNode), the wizard main node at most once.
    [ChildDefinition(typeof(VariableNode), true, true)]
    [ChildDefinition(typeof(AttributeNode), true, true)]
    [ChildDefinition(typeof(GroupNode), true, true)]
    [ChildDefinition(typeof(ColumnsNode), true, true)]
    [ChildDefinition(typeof(TabsNode), true, true)]
    [ChildDefinition(typeof(LineSeparatorNode), true, true)]
    [ChildDefinition(typeof(ActionNode), true, true)]
    [ChildDefinition(typeof(ActionGroupNode), true, true)]
    [ChildDefinition(typeof(SDTVariableNode), true, true)]
    [ChildDefinition(typeof(ActionsNode), true, true)]
    [ChildDefinition(typeof(AttributesNode), true, true)]
    [ChildDefinition(typeof(WebComponentNode), true, true)]
    [ChildDefinition(typeof(EmbeddedPageNode), true, true)]
    [ChildDefinition(typeof(ImageNode), true, true)]
    [ChildDefinition(typeof(TextBlockNode), true, true)]
    [ChildDefinition(typeof(GridNode), true, true)]
    [ChildDefinition(typeof(FreeStyleGridNode), true, true)]
    [ChildDefinition(typeof(LayoutGridNode), true, true)]
    [ChildDefinition(typeof(LayoutContentNode), true, true)]
    [ChildDefinition(typeof(MultipleSelectionNode), true, true)]
    [ChildDefinition(typeof(UserRegionNode), true, true)]
    [ChildDefinition(typeof(QueryViewerNode), true, true)]
    [ChildDefinition(typeof(WizardMainNode), false, true)]
    [ChildDefinition(typeof(CollectionViewNode), true, true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // The designer creates the root node through its (FormDesignerPart)
        // constructor, as 014's SDForm does.
        public WebFormNode(FormDesignerPart formDesignerPart) :
            base(formDesignerPart)
        {
        }

        // Overload that also takes the parent node and passes both arguments to the base class.
        public WebFormNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
            base(parent, formDesignerPart)
        {
        }

        // Appends, for each grid in the form, the grid-scoped parts of currentMethod resolved
        // against that grid's layout code. The blocks are parsed once from the method text and
        // then replayed for every grid, so a form with two grids and one If.Grid block emits that
        // block's result twice, once per grid. Filter and action code is added only when the grid
        // has the matching child node. Filter layout and actions code also needs GetLayoutObject()
        // to return a layout.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            IEnumerable<BaseGridNode> grids = SelectGrids();
            // With no grids nothing is appended here; the code outside the conditional blocks is
            // emitted by AppendUnconditionalEventCodeFromLayout.
            if (!grids.IsEmpty())
            {
                // Each If.Grid block runs from its "//+ If.Grid" start marker to the next "//-".
                // The blocks are parsed before the loop so that every grid reuses the same list.
                string[] gridCommentBlocks = new BasicParser(currentMethod.ToString()).GetBlocks(new String[] { "//+ If.Grid" }, new String[] { "//-" });
                // Filter blocks are also collected up front, but they are emitted only for grids
                // whose FiltersNode reports IncludesFilters().
                string[] filtersCommentBlocks = new BasicParser(currentMethod.ToString()).GetBlocks(new String[] { "//+ If.Filters" }, new String[] { "//-" });

                foreach (BaseGridNode grid in grids)
                {
                    foreach (string block in gridCommentBlocks)
                    {
                        // The block text is passed to Get on this grid's layout code, and whatever
                        // Get returns is appended, once for each block and grid.
                        sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(block));
                    }

                    // A grid without a FiltersNode skips both the If.Filters blocks and the filter
                    // layout code below.
                    FiltersNode gridFilters = grid.GetChildByType<FiltersNode>();
                    if (gridFilters != null)
                    {
                        if (gridFilters.IncludesFilters())
                        {
                            foreach (string block in filtersCommentBlocks)
                            {
                                sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(block));
                            }
                        }

                        // The filter layout code needs a layout object, but the If.Filters blocks
                        // above are emitted even when it is null.
                        if (GetLayoutObject() != null)
                        {
                            FilterLayoutEnum layout = gridFilters.GetFiltersLayout();
                            // Only the three layouts listed produce code; any other
                            // FilterLayoutEnum value falls through the switch and adds nothing.
                            switch (layout)
                            {
                                case FilterLayoutEnum.Combined:
                                    {
                                        // The region for this layout is looked up by a fixed key
                                        // together with the method text, and the result is cast to
                                        // string before it is resolved against the grid's layout
                                        // code. The two cases below work the same way with their
                                        // own keys.
                                        string combinedFiltersBlock = (string)WorkWithPlusPreferences.GetStandardConditionsActionsRegions("CombinedFilters", currentMethod.ToString());
                                        sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(combinedFiltersBlock));
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyGeneric:
                                    {
                                        string onlyGenericFilterBlock = (string)WorkWithPlusPreferences.GetStandardConditionsActionsRegions("OnlyGenericFilter", currentMethod.ToString());
                                        sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(onlyGenericFilterBlock));
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyDetailed:
                                    {
                                        string onlyDetailedFilterBlock = (string)WorkWithPlusPreferences.GetStandardConditionsActionsRegions("OnlyDetailedFilter", currentMethod.ToString());
                                        sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(onlyDetailedFilterBlock));
                                        break;
                                    }
                            }
                        }
                    }

                    // A grid without an ActionsNode gets no action region code.
                    ActionsNode gridActions = grid.GetChildByType<ActionsNode>();
                    if (gridActions != null && GetLayoutObject() != null)
                    {
                        // Without a layout object no actions region code is added for this grid.
                        foreach (string region in GetLayoutObject().AvailableActionsRegions)
                        {
                            // A region is emitted only when at least one child of the ActionsNode
                            // is an IWebFormAction whose Position equals the region string
                            // exactly. Children of other types yield null and never match. A
                            // region used by several actions is still emitted only once.
                            if (gridActions.Children.Any(child => (child as IWebFormAction)?.Position == region))
                            {
                                // The key is the text between the first and second '@' of the
                                // region, so every region string must contain an '@'; for "A@B"
                                // the key is "B".
                                string actionsControlBlock = (string)WorkWithPlusPreferences.GetStandardConditionsActionsRegions(region.Split(new char[] { '@' })[1], currentMethod.ToString());
                                sb.AppendLine(grid.GetCodeInloadedFromLayout().Get(actionsControlBlock));
                            }
                        }
                    }
                }
            }
        }

        // Appends the part of currentMethod that is tied to no grid, filter, filter layout or
        // action region. The parser is passed through the grid and filter markers, the three
        // filter layout markers and one marker per actions region, and the text it holds
        // afterwards is emitted once. GetLayoutObject() is dereferenced without a null check, so
        // it must return a layout when this method is called.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            string currentMethodCode;
            BasicParser unconditionalMethodContent;
            unconditionalMethodContent = new BasicParser(currentMethod.ToString());
            // The blocks returned by these calls are discarded; the calls are made for their
            // effect on the parser, whose Text is read only after all markers have been passed.
            unconditionalMethodContent.GetBlocks(new String[] { "//+ If.Grid" }, new String[] { "//-" });
            unconditionalMethodContent.GetBlocks(new String[] { "//+ If.Filters" }, new String[] { "//-" });
            unconditionalMethodContent.GetBlocks(new String[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            unconditionalMethodContent.GetBlocks(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            unconditionalMethodContent.GetBlocks(new String[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // Unlike in the grid method, the region text after the first '@' is used directly as a
            // start marker here and not as a key for GetStandardConditionsActionsRegions.
            foreach (string region in GetLayoutObject().AvailableActionsRegions)
            {
                unconditionalMethodContent.GetBlocks(new String[] { region.Split(new char[] { '@' })[1] }, new String[] { "//-" });
            }

            currentMethodCode = unconditionalMethodContent.Text;

            // Whitespace-only text is still appended; only null or empty text is skipped.
            if (!string.IsNullOrEmpty(currentMethodCode))
            {
                sb.AppendLine(currentMethodCode);
            }
        }

		// Appends, for each LayoutContent node selected under this form, the source that its
		// layout defines for eventId. Each non-empty source is preceded by a blank line and
		// wrapped in "//+ … start" and "//- … end" lines that name the layout and this web panel.
		// A layout with no source for the event adds nothing, not even the blank line.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			foreach (LayoutContentNode layout in base.SelectElements(".//LayoutContent"))
			{
				// The source is fetched per event id, so one layout can contribute to some events
				// and not others.
				string str = layout.GetStandardMethodSource(eventId);
				if (string.IsNullOrEmpty(str))
				{
					continue;
				}
				sb.AppendLine();
				// The start and end lines carry the same layout and web panel names. The web panel
				// name is read through the Jalnora.SELDAZO.Common.IForm interface that this class
				// implements.
				sb.AppendLine($"//+ Code inherited form layout {layout.DynamicLayout.GetFullQualifiedName(layout.Model)}/{((Jalnora.SELDAZO.Common.IForm)this).GetWebPanelQualifiedName()} start");
				sb.AppendLine(str);
				sb.AppendLine($"//- Code inherited form layout {layout.DynamicLayout.GetFullQualifiedName(layout.Model)}/{((Jalnora.SELDAZO.Common.IForm)this).GetWebPanelQualifiedName()} end");
			}
		}

        // Emits the grid-related opening code of the Start event. When the form includes a
        // semantic date range filter, the server date and date-time variables are assigned first,
        // each line built as "&" plus the variable's generated name. For example, if
        // ServerDateVariable resolves to that same name, the line is "&ServerDateVariable =
        // SELDAZOGetCurrentDate.Udp()".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            if (this.IncludesSemanticDateRangeFilter())
            {
                // Both assignments come before the grid code, so any grid start code that reads
                // these variables runs after they are set.
                sb.AppendLine("&" + base.GetVariableNameFromId("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLine("&" + base.GetVariableNameFromId("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }
            // Each grid appends its own start code in the order SelectGrids() returns the grids;
            // with no grids only the date lines, if any, are produced.
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                grid.AppendGridStartEventCode(sb); 
            }
        }
    }
}
