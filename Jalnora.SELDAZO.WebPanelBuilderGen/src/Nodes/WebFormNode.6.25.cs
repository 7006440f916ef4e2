/*
 * Builds generated-code text into a StringBuilder for a web form root node: an authorization guard
 * around the form's startup code, per-grid initialization, and initialization for
 * multiple-selection elements. AppendStartObjectSecurityCode and AppendEndObjectSecurityCode work
 * as a pair. The start method opens an If/Else, and the end method closes it with EndIf. Both
 * check HasSecurity(), so the code the caller emits between the two calls lands in the Else
 * branch. The other two methods walk child nodes and append their text in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes 
{
	// The class-level attributes declare, by name, the variables, methods and controls this node
	// works with. Several generated names embed {InternalName}, and the trailing boolean differs
	// between entries.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Record, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Record, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Record, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Record, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Record, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Record, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Record, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Record, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Record, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Record, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Record, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Record, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Record, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Record, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Record, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Record, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Record, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGenerated, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Record, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateUse, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Record, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Record, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Record, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateUse, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateUse, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateUse, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Record, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateUse, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PrivateUse, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Record, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateUse, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Record, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Record, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Record, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Record, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Record, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Record, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Record, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Record, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Record, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Record, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Record, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Record, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PrivateUse, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Record, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGenerated, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicGenerated, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotGenerated, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicGenerated, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Opens the authorization guard and appends nothing when HasSecurity() is false. Otherwise
		// it emits an If whose unauthorized branch logs and then calls SELDAZONotAuthorized, and
		// it ends on a bare Else. The caller must append the authorized code next and then call
		// AppendEndObjectSecurityCode, or the generated If is never closed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity()) {
				// The same four values plus &PgmName go to the authorization check, the log
				// procedure and the not-authorized call, so all three refer to one activity. Text
				// values are wrapped as !"…", so an EntityName of Order becomes !"Order" in the
				// output.
				AppendCode(sb, "If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
				// The log call is only built here as a string. ActivityLogHelper receives it
				// together with the log class, value and item settings, and that helper decides
				// what actually reaches sb.
				string activityLogCall = ActivityLogHelper.NotAuthorizedActivityLogProcedure + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, activityLogCall, sb);
				AppendCode(sb, "SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
				// Everything appended after this Else runs only when the authorization check
				// passes.
				AppendCode(sb, "Else");
			}
		}

		// Closes the block opened by AppendStartObjectSecurityCode. It relies on HasSecurity()
		// returning the same value for both calls. If the value changes in between, the output
		// gets an unmatched If or a stray EndIf.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity()) {
				AppendCode(sb, "EndIf");
			}
		}

		// Appends startup code for every grid returned by SelectGrids(), one grid after another,
		// in the order they are returned. If there are no grids, nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode child in SelectGrids())
			{
				// Emits code that sets the grid's current-page variable to 1 only when it is
				// empty. A page number that already has a value is left as it is.
				OutputCode(sb, "\r\nIf &{0}.IsEmpty()", child.GetPropertyValueAsCodeName("CurrentPage"));
				OutputCode(sb, "\r\n\t&{0} = 1", child.GetPropertyValueAsCodeName("CurrentPage"));
				sb.Append("\r\nEndIf");
				// Only the WithBaseTable and WithoutBaseTable grid types get a Reload = True line.
				// Other grid types skip it.
				if (child.GridType == BaseGridNode.GridType_Enum.WithBaseTable || child.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable) {
					OutputCode(sb, "\r\n&{0} = True", child.GetPropertyValueAsCodeName("Reload"));
				}
				// The standard-actions initialization subroutine is named by a property on the
				// grid. AppendLine first puts the Do statement on its own line after the EndIf
				// above.
				if (child.HasStandardActions()) {
					sb.AppendLine();
					AppendCode(sb, "Do " + child.GetPropertyValueAsString("StandardActionsInitializationSubroutine"));
				}
				// A Do of the grid's RefreshGridPanelActions subroutine is emitted only when three
				// things hold: an ActionsNode child exists, it has at least one action, and the
				// grid is not a subgrid.
				ActionsNode actionssNode = child.GetChildByType<ActionsNode>();
				if (actionssNode != null && actionssNode.GetActionsCount() > 0 && !child.IsSubGrid()) {
					sb.Append(string.Format("\r\nDo {0}", child.GetPropertyValueAsString("RefreshGridPanelActions")));
				}
				if (child.ActionsNode != null) {
					// The region-visibility update is appended only when GetStandardActions
					// returns a non-empty sequence. A null or empty result emits nothing for this
					// grid.
					IEnumerable<IWebFormAction> standardActions = child.ActionsNode.GetStandardActions();
					if (standardActions != null && standardActions.Count<IWebFormAction>() > 0) {
						child.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, child.ActionsNode.GetStandardActions());
					}
				}
				// Only top-level GridNode grids with multi-row selection get this header. It
				// replaces the selection column's title with a checkbox that calls checkallgrid.
				if (child is GridNode && child.HasMultiRowSelection() && !child.IsSubGrid())
				{
					OutputCode(sb, "\r\n&{0}.TitleFormat = 1", child.GetPropertyValueAsCodeName("ItemSelected"));
					// string.Format fills both {0} placeholders with the ItemSelected code name
					// and fills {1} with an empty string, so the checkbox has class="". For a code
					// name X, the generated concatenation evaluates to
					// onClick="checkallgrid(event,'X');".
					OutputCode(sb, "\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", child.GetPropertyValueAsCodeName("ItemSelected"), string.Empty);
				}
			}
		}

		// Finds MultipleSelection elements at any depth below this node and lets each one append
		// its own initialization code, in the order SelectElements returns them. If none are
		// found, sb is unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode item in SelectElements(".//MultipleSelection")) {
				item.AppendInitializationCode(sb);
			}
		}
	}
}
