/*
 * Builds event-code text for a designer web form node by appending generated statements to a
 * StringBuilder. The two security methods work as a pair: when security is enabled, the start
 * method opens an If whose not-authorized branch logs the attempt and calls SELDAZONotAuthorized,
 * then writes Else, and the end method writes the matching EndIf. The caller's authorized code is
 * meant to sit between the two calls. Grid initialization walks every grid the form selects and
 * writes page defaults, reload flags, subroutine calls and checkbox-column headers.
 * Multiple-selection initialization hands each MultipleSelection descendant the same builder to
 * append its own code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Metadata;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Programs;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register the node's display settings, with the caption taken from
	// Title, along with the variables, controls and events a generated form can use. Several names
	// carry a {InternalName} placeholder, as in MultipleFilterItem_{InternalName}, while the rest
	// are fixed names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Report, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Web, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Web, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Report, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Web, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Web, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Report, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Report, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Web, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Web, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Web, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Web, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// When HasSecurity() is false nothing is written, and AppendEndObjectSecurityCode also
		/// writes nothing, so the If/Else/EndIf text stays balanced either way.
		/// </summary>
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			// This stays null when security is off; it is only built and used inside the secured
			// branch.
			string activityCheckMethod = null;
			if (HasSecurity())
			{
				// Names are inserted as literals without escaping, so Entity "Customer",
				// Transaction "Customer", type "Display" and activity "X" produce If
				// (SELDAZOIsAuthorizedActivityName.Udp(!"Customer",!"Customer",
				// SELDAZOStandardActivityType.Display, !"X" , &PgmName) = False).
				sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
				// The arguments match the authorization check, but the prefix comes from
				// ObjectUtility for the current KB definition; the text is only handed to the
				// activity-log generator and is not appended here.
				activityCheckMethod = ObjectUtility.GetActivityCheckMethodPrefix(KB.CurrentKBDef) + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
				// The activity log code goes into the not-authorized branch, before the
				// SELDAZONotAuthorized call, so the denied attempt is logged first. The check
				// expression uses the KB-specific prefix and is passed along rather than written
				// here.
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, activityCheckMethod, sb);
				// This call is written after the log code, so the generated order in the denied
				// branch is log first, then the not-authorized call.
				sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
				// Else opens the authorized branch and is deliberately left open; the caller
				// appends the body, then calls AppendEndObjectSecurityCode to close it.
				sb.AppendLine("Else");
			}
		}

		/// <summary>
		/// Must be called once after AppendStartObjectSecurityCode and after the authorized body,
		/// and it tests the same HasSecurity() condition so it emits EndIf exactly when an If was
		/// opened.
		/// </summary>
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
			{
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// For each grid the steps run in a fixed order: page default, optional initialization,
		/// reload flag, standard actions, panel actions, region visibility, then the checkbox
		/// header.
		/// </summary>
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				// The CurrentPage property supplies a variable name; for "GridCurrentPage" this
				// writes If &GridCurrentPage.IsEmpty() / &GridCurrentPage = 1 / EndIf, so a page
				// number that is already set is kept.
				sb.AppendLine("If &" + gridNode.GetPropertyValue("CurrentPage") + ".IsEmpty()");
				sb.AppendLine("&" + gridNode.GetPropertyValue("CurrentPage") + " = 1");
				sb.AppendLine("EndIf");

				// Only grids that report they need it write their own initialization block into
				// the same builder.
				if (gridNode.RequiresInitialization())
				{
					gridNode.AppendInitializationCode(sb);
				}

				// Only the WithBaseTable and WithoutBaseTable grid types get their Reload variable
				// set to True; every other grid type skips this line.
				BaseGridNode.GridType_Enum gridType = gridNode.GridType();
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine("&" + gridNode.GetPropertyValue("Reload") + " = True");
				}

				// The subroutine name is read from the grid's
				// StandardActionsInitializationSubroutine property and emitted as a Do call.
				if (gridNode.HasStandardActions())
				{
					sb.AppendLine("Do " + gridNode.GetPropertyValueString("StandardActionsInitializationSubroutine"));
				}

				// The panel-actions refresh is emitted only when an ActionsNode child exists, has
				// at least one child item, and the grid is not embedded.
				ActionsNode gridActionsNode = gridNode.GetChildByType<ActionsNode>();
				if ((gridActionsNode != null) && (gridActionsNode.GetChildItems().Count > 0) && !gridNode.IsEmbeddedGrid())
				{
					sb.AppendLine(string.Format("Do {0}", gridNode.GetPropertyValueString("RefreshGridPanelActions")));
				}

				// Region visibility invocations are added only when at least one enabled standard
				// action exists; a null or empty result skips them. The enabled actions are
				// fetched again for the call itself.
				if (gridNode.GetActionsNode() != null)
				{
					IEnumerable<IWebFormAction> standardActions = ((ActionsNode)gridNode.GetActionsNode()).GetEnabledStandardActions();
					bool shouldAppendInvokation = standardActions != null && standardActions.Count() > 0;
					if (shouldAppendInvokation)
					{
						gridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gridNode.GetActionsNode()).GetEnabledStandardActions());
					}
				}

				// This applies only to non-embedded checkbox grids whose runtime type is GridNode;
				// other BaseGridNode subclasses get no select-all header.
				if (gridNode is GridNode && gridNode.IsCheckboxGrid() && !gridNode.IsEmbeddedGrid())
				{
					// The ItemSelected property holds the name of the selection variable whose
					// column title is rewritten.
					string itemSelectedSubroutineName = (string)gridNode.GetPropertyValue("ItemSelected");
					sb.AppendLine("&" + itemSelectedSubroutineName + ".TitleFormat = 1");
					// The generated concatenation yields an HTML checkbox; for the name
					// "ItemSelected" the title becomes <input name="allbox" type="checkbox"
					// onClick="checkallgrid(event,'ItemSelected');" class="" >. Alongside it,
					// TitleFormat is set to 1 on the line above.
					sb.AppendLine("&" + itemSelectedSubroutineName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + itemSelectedSubroutineName + "'\" +  !');\" class=\"\" >'");
				}
			}
		}

		/// <summary>
		/// NoInlining stops the JIT from inlining this method into its callers, so it keeps its own
		/// stack frame.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The ".//MultipleSelection" query matches MultipleSelection elements at any depth
			// below this node. Each match appends its own initialization code in the order
			// SelectElements returns, and no matches means nothing is written.
			foreach (MultipleSelectionNode multipleSelNode in this.SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
			{
				multipleSelNode.AppendMultipleSelectionInitializationCode(sb);
			}
		}
	}
}
