/*
 * Appends generated source lines for a web-form design node to StringBuilder buffers passed in by
 * the caller. The emitted code covers three things: start code for line-separator controls, calls
 * that reload SDT variables bound to attribute groups, and rows-per-page setup for paged grids.
 * The class-level attributes declare by name the methods, variables and controls the node
 * contributes to generated code. Each helper finds its elements with an XPath-style query through
 * SelectElements, or with SelectGrids, and appends lines only for matches that meet its
 * conditions. When nothing matches, the buffer is left as it was. The helpers keep no state of
 * their own, so the emitted lines follow the order in which the queries return elements.
 */
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Controls;
using Jalnora.SELDAZO.Common.Helpers.Impact;
using Jalnora.SELDAZO.Common.Helpers.Impact.CodeImpact;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Methods Definition
    // Each MethodDef pairs a logical name with its kind and visibility, plus the name it takes in
    // generated code. Quoted names such as 'U_OpenPage' carry their quotes into that text, while
    // dotted names such as K2BT_ConfirmDialog.OnOKClicked refer to a control's event or to
    // GlobalEvents.
    [MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Overwritable, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Overwritable, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Overwritable, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.NonOverwritable, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.NonOverwritable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Overwritable, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.NonOverwritable, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.NonOverwritable, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.NonOverwritable, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Placement, "GlobalEvents.K2BT_ModalConfirmed", true)]
    #endregion

    #region Variables Definition

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NonOverwritable, "ConfirmationSubId", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.NonOverwritable, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NonOverwritable, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.NonOverwritable, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NonOverwritable, "ActivityListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NonOverwritable, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.NonOverwritable, "InCollection", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NonOverwritable, "ControlsList", true)]
    #endregion

    #region Controls Definition
    [ControlDef("ModalWebComponent", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Placement, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    #endregion

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
                               IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
                               INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
                               ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region UserControls Placement Code

        // Writes each line separator's LineSeparatorUserControlStart text as its own line, for
        // every LineSeparator element found anywhere below the root.
        private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            // This code is emitted only for the NewLayout generator; any other generator value
            // returns before the query runs, so nothing is appended.
            if (WebFormGenerator != WebFormGenerators_Enum.NewLayout)
            {
                return;
            }

            // The foreach casts every match to LineSeparatorNode, so the query must return only
            // elements of that type or the loop throws InvalidCastException.
            foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements("//LineSeparator"))
            {
                sb.AppendLine(lineSeparatorNode.LineSeparatorUserControlStart);
            }
        }
        #endregion

        #region Code Attributes SDT Routines

        // Adds a subroutine call to the refresh code for each Attributes element under this node
        // (the leading "." makes the query relative) whose user SDT variables must be kept up to
        // date.
        private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            foreach (var attributeNode in base.SelectElements(".//Attributes"))
            {
                // Explicit cast; an element of another type returned by the query would throw
                // here.
                var atts = (AttributesNode)attributeNode;
                // Both checks must hold: the update flag is set and the group sits inside an outer
                // layout node. A group without an outer layout gets no call even when the flag is
                // on.
                if (atts.UpdateUserSDTVariables && atts.OuterLayoutNode != null)
                {
                    // With a UserSDTLoad value of LoadUserSDT, this appends the line "Do
                    // LoadUserSDT".
                    sbRefresh.AppendLine("Do " + atts.UserSDTLoad);
                }
            }
        }

        #endregion

		#region Rows per page

		// Emits rows-per-page setup for each paged grid that offers the rows-per-page option. The
		// generated code loads a stored value and falls back to the grid's default when none was
		// loaded. It then copies the result into the grid-settings variable and, for some grid
		// types, applies it to the grid itself.
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Both Paging and RepeaterRowsPerPage must be true; any other grid gets no setup
				// lines at all.
				if (grid.Paging && grid.RepeaterRowsPerPage)
				{
					// The grid name goes out as a quoted literal, while the other three names
					// become variables with an & prefix. With Grid "Grid1", RowsPerPage "Rpp" and
					// RowsPerPageLoaded "RppLoaded", the line is
					// SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &Rpp, &RppLoaded).
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + grid.Grid + "\", &" + grid.RowsPerPage + ", &" + grid.RowsPerPageLoaded + ")");
					// The generated If tests the loaded flag that the call above was given, so the
					// fallback applies only when no stored value came back.
					sb.AppendLine("If not &" + grid.RowsPerPageLoaded);
					// DefaultRowsPerPage is inserted as-is, without quotes; a default of 10 yields
					// "&Rpp = 10". The value must therefore already be valid literal text in the
					// generated code.
					sb.AppendLine(string.Format("&{0} = {1}", grid.RowsPerPage, grid.DefaultRowsPerPage));
					sb.AppendLine("EndIf");
					// Placed after EndIf so the settings variable receives the final value,
					// whether it was loaded or defaulted.
					sb.AppendLine("&" + grid.GridSettingsRowsPerPage + " = &" + grid.RowsPerPage);
					// Only grids with a base table and SDT grids get the Rows assignment; other
					// paged grid types end with the variables set and nothing applied to the
					// grid's Rows.
					if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						// Written last, so the grid's Rows takes the value already settled by the
						// load and fallback steps above.
						sb.AppendLine(grid.Grid + ".Rows = &" + grid.RowsPerPage);
					}
				}
			}
		}
		#endregion
	}
}
