/*
 * Generates text fragments of event code for a web form designer node. The class attributes
 * declare the variables, controls and event methods the generator may emit for the form. The
 * methods here ask the form's grid, attribute and line separator nodes for names and settings,
 * then append generated lines to a StringBuilder supplied by the caller. None of the shown methods
 * keeps state of its own. Apart from the object references that CodeUpdateAttributesSDTRoutines
 * registers, each method only writes to the builder it is given or returns a string.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.ObjectsDesignerBase;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Native;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Services.GeneratorService;
using Jalnora.SELDAZO.ObjectDesigner.Services.ObjectsDesignerService;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebPanelBuilder;
using Jalnora.SELDAZO.Resources;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs a logical key with a visibility (AsVariable or AsParm) and the name
	// used in generated code, and that name may differ from the key, as with StepCompleted and
	// WizardStepCompleted. Three names carry an {InternalName} placeholder. The MethodDef entries
	// mark each event as HardCoded or UserCode and give its generation rule and its event name.
	// GetMethodParameters below supplies parameter text for two of these events, looked up by key.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsParm, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AsVariable, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WorkWithWeb, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AsLocal, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "K2BT_ModalWindow.OnClose", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GenerateIfUsed, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.InternalUse, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.AlwaysGenerated, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GenerateIfUsed, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GenerateIfUsed, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserCode, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.GenerateIfUsed, "'U_RefreshPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		IForm
	{
		// For every grid returned by SelectGrids, emits code that sets the grid's rows-per-page
		// variable and then calls SELDAZOLoadRowsPerPage inside an If block. That block runs only
		// when the grid's RowsPerPageLoaded flag is still false. The four locals chosen for each
		// grid become the call's mode arguments. Example: an SDT grid with selected grid settings
		// of value 10 and no looping emits "&<RowsPerPage> = 10" and the four-argument call. It
		// then makes the guarded call with SELECTED_GRID, SELECT_SDTGRID_PAGE_SIZE, the variable
		// RowsPerPage and quiet 1.
		void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// These defaults fit a base-table grid with no grid settings. Later branches
				// overwrite them in order, so the last assignment that applies wins.
				int rowsPerPageGridSettingsValue = GridSettings.ROWS_PER_PAGE_SAVE_GRID_SETTINGS;
				int rowsPerPageUserSettings = GridSettings.ROWS_PER_PAGE_SAVE_USER_SETTINGS;
				// This stays empty unless a grid-settings or user-settings branch sets it. When it
				// is empty, the code below falls back to the saved-grid-view statement and turns
				// quiet mode off.
				string rowsPerPageUserSettingsVariableName = "";
				// The value is emitted as a literal 1 or 0 argument of the final call. It drops to
				// 0 only in the empty-variable-name fallback.
				int rowsPerPageGridSettingsIsQuiet = 1;

				// Only SDTGrid changes a default here. Any other grid type leaves the
				// grid-settings value as it was initialised.
				switch (gridNode.GetGridType())
				{
					case BaseGridNode.GridType_Enum.WithBaseTable:
						//Input: Grid.Rows
						break;
					case BaseGridNode.GridType_Enum.SDTGrid:
						//Input: SDTGrid.PageSize
						rowsPerPageGridSettingsValue = GridSettings.ROWS_PER_PAGE_NON_SAVE;
						break;
				}

				// This branch runs before the SDT and user-settings checks. As a result, the
				// SDTGrid NON_SAVE value set above is replaced by SELECTED_GRID whenever grid
				// settings are selected.
				if (gridNode.HasSelectedGridSettings())
				{
					//Rows per page changes depending on the user selection
					rowsPerPageUserSettingsVariableName = "RowsPerPage";
					// A settings value of 0 or 1, or looping turned on, copies the grid's own
					// rows-per-page variable into the settings variable. Any larger value, for
					// example 25, is instead written as a literal into the rows-per-page variable.
					if (gridNode.GridSettingsRowsPerPage().Value <= 1 || gridNode.GridSettingsLooping().Value)
					{
						//The Grid Settings does not allow Number of Rows
						//Or 
						//Number of Rows is automatically controlled by "No. of Rows"
						sb.AppendLine("&" + gridNode.GridSettingsRowsPerPage().Name + " = &" + gridNode.RowsPerPage().Name);
					}
					else
					{
						//This Grid Savegrid Setting allows Number of Rows controling the RowsPerPage
						sb.AppendLine(string.Format("&{0} = {1}", gridNode.RowsPerPage().Name, gridNode.GridSettingsRowsPerPage().Value));
					}
					// This overrides the value chosen in the switch, whatever the grid type.
					rowsPerPageGridSettingsValue = GridSettings.ROWS_PER_PAGE_SELECTED_GRID;
				}


				// The three branches are checked in order, and at most one of them applies. An SDT
				// grid therefore never takes the user-settings branch, even when
				// IsLoadedFromUserSettings would return true. Only the SDT branch emits an
				// unguarded four-argument load call before the guarded one.
				if (gridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
				{
					rowsPerPageUserSettings = GridSettings.ROWS_PER_PAGE_SELECT_SDTGRID_PAGE_SIZE;
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.Control("Grid") + "\", &" + gridNode.RowsPerPage().Name + ", &" + gridNode.RowsPerPageLoaded().Name + ")"); //Variables are declared in the UpdateGridSettingsNumberOfRows method
				}
				else if (gridNode.IsLoadedFromUserSettings())
				{
					//Grid User settings
					rowsPerPageUserSettings = GridSettings.ROWS_PER_PAGE_SELECT_USERPARM_PAGE_SIZE;
					// This replaces the literal RowsPerPage name set by the grid-settings branch.
					// With user settings, the final call therefore receives the grid's own
					// rows-per-page variable as the user-settings variable.
					rowsPerPageUserSettingsVariableName = gridNode.RowsPerPage().Name;
				}
				else if (gridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					//Base Table Grid Control "WithBaseTable"
					sb.AppendLine(gridNode.Control("Grid") + ".Rows = &" + gridNode.RowsPerPage().Name);
				}

				// The name is still empty only if grid settings were not selected and the
				// user-settings branch did not run. That covers every SDT grid without grid
				// settings and every non-SDT grid that is loaded neither from grid settings nor
				// from user settings.
				if (rowsPerPageUserSettingsVariableName == "")
				{
					//0. Grid Without Select Template and Without GridSettings
					//1. Grid With Select Template, with GridSettings but with wrong settings (User message of wrong GridSettings was already raised)
					sb.AppendLine(string.Format(GridSettings.ROWS_PER_PAGE_SAVEGRIDVIEW_SQ, gridNode.RowsPerPage().Name, GetLoadedNumberRowsPerPage(gridNode)));
					// The guarded call is still emitted below with quiet set to 0, so loading
					// always goes through SELDAZOLoadRowsPerPage.
					rowsPerPageGridSettingsIsQuiet = 0;
				}

				//Method SELDAZOLoadRowsPerPage needs to be run even if rowsPerPageGridSettingsIsQuiet is 0
				sb.AppendLine("If not &" + gridNode.RowsPerPageLoaded().Name);
				// The argument order is program name, grid control name as a string literal,
				// grid-settings mode, user-settings mode, rows-per-page variable, user-settings
				// variable, quiet flag and loaded flag. The two mode values are written as plain
				// integers.
				sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.Control("Grid") + "\", " + rowsPerPageGridSettingsValue + ", " + rowsPerPageUserSettings + ", &" + gridNode.RowsPerPage().Name + ", &" + rowsPerPageUserSettingsVariableName + ", " + rowsPerPageGridSettingsIsQuiet + ", &" + gridNode.RowsPerPageLoaded().Name + ")");
				// Each grid's block is closed here, so consecutive grids produce separate If
				// blocks.
				sb.AppendLine("EndIf");
			}
		}

		// Emits nothing unless the form uses the LegacyContainer web form generator. Otherwise,
		// each LineSeparator node writes its own user-control start code into the same builder.
		void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (WebFormGenerator != WebFormGenerators_Enum.LegacyContainer)
				return;

			// Every matching node appends to one shared builder, so the generated code follows the
			// order in which SelectElements returns the nodes.
			foreach (LineSeparatorNode lineSeparatorNode in SelectElements<LineSeparatorNode>(@"//LineSeparator"))
			{
				lineSeparatorNode.GenerateLineSeparatorUserControlStartMethodCode(sb);
			}
		}

		// For each Attributes node with a user SDT load routine name, emits "Do <name>" into the
		// refresh code. It also records that node's SDT as an object reference.
		void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributesUserSDTLoad in SelectElements<AttributesNode>(".//Attributes"))
			{
				// A null or empty name produces no line and no reference for that node.
				if (string.IsNullOrEmpty(attributesUserSDTLoad.UserSDTLoad))
					continue;

				// The Do line is emitted before the null check on Sdt. The call is therefore
				// generated even when the SDT can no longer be referenced.
				sbRefresh.AppendLine("Do " + attributesUserSDTLoad.UserSDTLoad);
				if (attributesUserSDTLoad.Sdt != null) //When Attribute removed, Sdt will be null
					AddObjectReference(attributesUserSDTLoad.Sdt);
			}
		}

		// Chooses the refresh code for one grid from its SDT loading options, and appends at most
		// one line. Example: a base-table grid with SDT loading disabled, no calculated attributes
		// and EmptyGridOnOpen true emits "Do <UserSDTLoad()>" and returns.
		void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// This first branch covers grids that do not load from an SDT, or that must load
			// calculated attributes from the table. It always returns, so the free-style check
			// below runs only for grids with SDT loading enabled and no such attributes.
			if ((!baseGridNode.IsLoadFromSDTEnabled()) || (baseGridNode.HasCalculatedAttributesToLoadFromTable()))
			{
				// SDT grids and grids with calculated attributes both use the refresh code
				// generated without an SDT. A grid with calculated attributes takes this path even
				// when SDT loading is enabled.
				if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid || baseGridNode.HasCalculatedAttributesToLoadFromTable())
				{
					sbRefresh.AppendLine(baseGridNode.GenerateCodeForGridRefreshWithoutSDT());
					return;
				}
				// This is reached only by a non-SDT grid with SDT loading disabled and no
				// calculated attributes. Such a grid gets a Do of its user load routine, and only
				// when the grid starts empty.
				if (baseGridNode.EmptyGridOnOpen())
				{
					sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad());
				}
				return;
			}
			// An SDT grid with SDT loading enabled falls through here and gets no refresh line. A
			// non-SDT grid gets the shared free-style refresh code only when it has free-style
			// columns whose source differs from the grid.
			if (baseGridNode.GetGridType() != BaseGridNode.GridType_Enum.SDTGrid)
			{
				if (baseGridNode.HasFreeStyleColumnsWithDifferentSourceThanGrid())
				{
					sbRefresh.AppendLine(GridNode.CodeForRefreshGridUsingSDTAndFiltersWithFreeStyle);
				}
			}
		}

		// Returns the extra parameter text for the hard-coded methods declared on the class,
		// matched by the MethodDef key rather than by the event name. The confirmed event gets the
		// program-name and return-values variables as "&a, &b", and the cancelled event gets only
		// the program-name variable.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			string name = method.Name;
			if (name == "TransactionConfirmedGlobalEvent")
			{
				return string.Format("&{0}, &{1}", ModalEventProgramName, ModalEventReturnValues);
			}
			else if (name == "ModalCancelledGlobalEvent")
			{
				return string.Format("&{0}", ModalEventProgramName);
			}

			// Any other method key gets null.
			return null;
		}

		// Returns false for every method, whichever MethodDef is passed.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
	}
}
