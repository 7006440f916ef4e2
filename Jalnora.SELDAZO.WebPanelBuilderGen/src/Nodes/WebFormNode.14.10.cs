/*
 * Builds pieces of generated event code for the web form node by appending text lines to a
 * caller-supplied StringBuilder. Each helper walks child nodes (grids, line separators or
 * attribute groups), skips those whose settings don't apply, and writes statements that it builds
 * from each node's control, variable or method names. The helpers hold no state of their own.
 * Their output depends only on node properties read at call time and on what the builder already
 * holds, so the order in which a caller invokes them sets the order of the generated blocks.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "Start", false)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.AnyNotGenerated, "PopOver_UC.ClearComponent", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, displayName: "WizardData", isParameter: true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, displayName: "WizardStepCompleted", isParameter: true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, displayName: "WizardMainSDT", isParameter: true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, displayName: "ServerDateVariable", isParameter: true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, displayName: "ServerNowVariable", isParameter: true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, displayName: "WizardItemInCollection", isParameter: true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, displayName: "WizardItemIndex", isParameter: true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, displayName: "Window", isParameter: false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "ActivityList", isParameter: true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "ActivityListItem", isParameter: true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "ControlsList", isParameter: true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, displayName: "ControlsListItem", isParameter: true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "LineSeparatorControlsList", isParameter: true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, displayName: "LineSeparatorControlsListItem", isParameter: true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "ConfirmationSubId", isParameter: true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, displayName: "ConfirmationRequired", isParameter: true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, displayName: "ConfirmMessage", isParameter: true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "InCollection", isParameter: true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "MultiRowCurrentIndex", isParameter: true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.AnyNotGenerated, displayName: "GridState", isParameter: true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, displayName: "GridStateKey", isParameter: true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, displayName: "GridStateFilterValue", isParameter: true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, displayName: "Message", isParameter: false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, displayName: "HttpRequest", isParameter: false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, displayName: "TrnContext", isParameter: false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, displayName: "TrnContextAtt", isParameter: false)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, displayName: "ColumnTitle", isParameter: true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, displayName: "AttributeName", isParameter: true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, displayName: "GridColumnSelectedByDefault", isParameter: true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, displayName: "GridConfiguration", isParameter: true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, displayName: "CurrentColumn", isParameter: true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, displayName: "GridColumns", isParameter: true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, displayName: "GridColumn", isParameter: true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, displayName: "FoundColumn", isParameter: true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, displayName: "SavedGridView", isParameter: true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, displayName: "PopOverControls", isParameter: true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, displayName: "PopOverControlsItem", isParameter: true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, displayName: "PopOverSelectedUrl", isParameter: true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, displayName: "SELDAZOFilterValuesSDT_{InternalName}", isParameter: true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, displayName: "SELDAZOFilterValuesSDTItem_{InternalName}", isParameter: true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, displayName: "ModalEventProgramName", isParameter: true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, displayName: "ModalEventReturnValues", isParameter: true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, displayName: "ModalWindowOrigin", isParameter: true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, displayName: "MultipleFilterItem_{InternalName}", isParameter: true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", isParameter: true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", isParameter: true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", isParameter: true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", isParameter: true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", isParameter: true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", isParameter: true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", isParameter: true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", isParameter: true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", isParameter: true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", isParameter: true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", isParameter: true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", isParameter: true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", isParameter: true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", isParameter: true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
        Jalnora.SELDAZO.Common.IForm
    {
		// Writes start-up code that sets each grid's page size. For every grid that is both
		// personalized and offers a rows-per-page choice, the generated code loads the saved size,
		// falls back to the grid's default when nothing was loaded, and copies the result into the
		// grid's settings variable. When no grid qualifies, nothing is appended and the builder is
		// left untouched.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			// Grids are visited in the order SelectGrids returns them, and each qualifying grid
			// adds a separate block to the builder in that order.
			foreach (BaseGridNode item in SelectGrids())
			{
				// Both checks must pass. A grid that is not personalized is skipped even if it
				// allows a rows-per-page choice, so no load call is generated for it.
				if (!item.PersonalizedGrid)
				{
					continue;
				}
				// A personalized grid without rows-per-page selection is also skipped and keeps
				// whatever page size other code gives it.
				if (!item.RowsPerPageSelection)
				{
					continue;
				}
				// Emits one generated statement per qualifying grid, such as
				// SELDAZOLoadRowsPerPage.Call(&PgmName, !"<grid control>", &<RowsPerPage>,
				// &<RowsPerPageLoaded>). The program name and grid control name identify the saved
				// value, and the two variables receive the result. Each grid gets its own block,
				// so grids never share a page size.
				sb.AppendLine(string.Concat(new string[]
				{
					"SELDAZOLoadRowsPerPage.Call(&PgmName, !\"",
					item.GetControlName("Grid"),
					"\", &",
					item.GetVariableName("RowsPerPage"),
					", &",
					item.GetVariableName("RowsPerPageLoaded"),
					")"
				}));
				// The generated If tests the loaded flag that the load call just filled in. If no
				// saved value was found, the next line assigns the designer default instead.
				sb.AppendLine("If not &" + item.GetVariableName("RowsPerPageLoaded"));
				// The default is written as a literal number taken from DefaultRowsPerPage at
				// generation time. For example, with a default of 10 and variable names
				// RowsPerPage and RowsPerPageLoaded, the output reads "If not &RowsPerPageLoaded",
				// "&RowsPerPage = 10", "EndIf".
				sb.AppendLine(string.Format("&{0} = {1}", item.GetVariableName("RowsPerPage"), item.DefaultRowsPerPage));
				sb.AppendLine("EndIf");
				// This runs after the If block, so the settings variable receives the final value,
				// whether it was loaded or defaulted. Moving it above the If would copy a value
				// that the default has not yet set.
				sb.AppendLine("&" + item.GetVariableName("GridSettingsRowsPerPage") + " = &" + item.GetVariableName("RowsPerPage"));
				// Only grids with a base table or SDT grids get the extra line that assigns the
				// grid control's Rows property. Other grid types end their block with the settings
				// assignment and set no Rows property.
				if (item.GridType == BaseGridNode.GridType_Enum.WithBaseTable || item.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// The page size is assigned from the variable, not the literal, so the control
					// uses the loaded value when one exists. With a control named Grid1 this emits
					// "Grid1.Rows = &RowsPerPage".
					sb.AppendLine(item.GetControlName("Grid") + ".Rows = &" + item.GetVariableName("RowsPerPage"));
				}
			}
		}

		// Appends the start-up code of every line separator node, but only when the form is
		// generated as HTML. The method writes no text of its own; each LineSeparatorNode decides
		// what to append.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			// For any WebFormGenerator value other than HTML, the method returns at once, so no
			// line separator start code is produced even if separator nodes exist.
			if (WebFormGenerator != WebFormGenerators_Enum.HTML)
			{
				return;
			}
			// The selector begins with "//", while the Attributes query further down begins with
			// ".//". This difference in selector text is kept as found.
			foreach (LineSeparatorNode item in SelectElements("//LineSeparator"))
			{
				// Each separator appends its own code to the same builder, in the order the nodes
				// are returned. An empty selection leaves the builder unchanged.
				item.AppendUserControlStartCode(sb);
			}
		}

		// Adds to the refresh code one call to the user SDT load routine of each Attributes node
		// that has an SDT variable and is marked as loaded by the user. Nodes missing either
		// condition add nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The ".//Attributes" selector searches below this node. Every match is checked
			// against both conditions before anything is written.
			foreach (AttributesNode item in SelectElements(".//Attributes"))
			{
				// A node without an SDT variable is skipped, even when UserLoadedSDT is set,
				// because a load call is generated only for nodes that have a variable.
				if (item.SDTVariable == null)
				{
					continue;
				}
				// A node that has an SDT variable but is not user-loaded is also skipped, so no
				// routine call is generated for it.
				if (!item.UserLoadedSDT)
				{
					continue;
				}
				// The line break comes before the text, not after it as with AppendLine, so each
				// call starts on a fresh line after whatever the builder already ends with. For
				// example, two qualifying nodes with method names LoadA and LoadB append "\r\nDo
				// LoadA\r\nDo LoadB".
				sbRefresh.AppendFormat("\r\nDo {0}", item.GetMethodName("UserSDTLoad"));
			}
		}
	}
}
