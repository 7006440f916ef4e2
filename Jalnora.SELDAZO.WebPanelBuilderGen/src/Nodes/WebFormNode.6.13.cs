/*
 * Builds blocks of generated event code for a web form node by appending text lines to a
 * caller-supplied StringBuilder. Each helper reads names from node properties with
 * GetPropertyValueString and writes them into statements, adding "&" before variable names and
 * "Do" before subroutine calls. The helpers share no state apart from the builder. Each one checks
 * its own condition first and appends nothing when that condition fails, so a caller can run them
 * in sequence and get only the blocks that apply to the form and grid.
 */
using System;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;

using Jalnora.Common.Helpers;

using Jalnora.Common.Diagnostics;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;

using Jalnora.SELDAZO.Common.IntellisenseDisplay;
using LanviRa.Utils.UI;

using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanel.ComboDependency;
using System.Security;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, methods and controls this node contributes, each with
	// a kind, a visibility and a generated name. Names containing {InternalName} are templates
	// that are filled in per node. A few VariableDef entries give only a key and rely on the
	// attribute's defaults.
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.OM, "ModalEventProgramName", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OM, "ConfirmMessage", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.Program, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "PopOver_WC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ConfirmYes", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.Program, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.Program, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.Program, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "ContextHelpUserControl", true)]
	[MethodDef("Refresh", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.Program, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvents, MethodVisibilityType_Enum.OM, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Program, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OM, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.OM, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OM, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Program, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OM, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.OM, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.OM, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OM, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OM, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OM, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.OM, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OM, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.OM, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Program, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Program, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OM, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Program, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.OM, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OM, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.OM, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Program, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.OM, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OM, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Program, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Program, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OM, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.OM, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Program, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.OM, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.OM, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OM, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OM, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OM, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.OM, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.OM, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.OM, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.OM, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.OM, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.OM, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.OM, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.OM, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.OM, "GridColumns", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
		IPopOverGenerator, IForm
	{
		// Writes the paging refresh step for a grid. It applies only to grids of type
		// WithBaseTable whose paging controls are shown; any other grid gets no output. Paging
		// that is not infinite scroll first resets the load counter and the next-page flag, so the
		// UpdatePagingControls subroutine starts from a first-page state.
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				if (ShowPagingControls(baseGridNode))
				{
					if (!IsInfiniteScrollPaging(baseGridNode))
					{
						// If LoadCount resolves to "GridLoadCount", this emits "&GridLoadCount=
						// 0"; the property value is used as the variable name with no change.
						sb.AppendLine("&" + baseGridNode.Properties.GetPropertyValueString("LoadCount") + "= 0");
						sb.AppendLine("&" + baseGridNode.Properties.GetPropertyValueString("HasNextPage") + "= False");
					}

					// The line break comes before the "Do" call, not after it. Text appended next
					// to this builder therefore continues on the same line unless the caller adds
					// a break first.
					sb.AppendFormat("\r\nDo {0}", baseGridNode.Properties.GetPropertyValueString("UpdatePagingControls"));
				}
			}
		}

		// Restores a grid's multiple-selection filter from its XML form. The line is written only
		// when FilterState is a MultipleSelectionNode. Other filter states and a null FilterState
		// produce no output.
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.FilterState as MultipleSelectionNode != null)
			{
				// With Items "SelItems" and XMLItems "SelXml", this emits
				// "&SelItems.FromXml(&SelXml)", which fills the collection variable from the XML
				// string variable.
				sb.AppendLine("&" + (baseGridNode.FilterState as MultipleSelectionNode).Properties.GetPropertyValueString("Items") + ".FromXml(&" + (baseGridNode.FilterState as MultipleSelectionNode).Properties.GetPropertyValueString("XMLItems") + ")");
			}
		}


		// Emits the call to the grid's ApplyGridConfiguration subroutine. This happens only when
		// the grid is a GridNode and that node reports HasGridConfiguration. Any other
		// BaseGridNode subtype is skipped without output.
		protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode is GridNode)
			{
				if ((baseGridNode as GridNode).HasGridConfiguration)
				{
					sb.AppendLine("Do " + baseGridNode.Properties.GetPropertyValueString("ApplyGridConfiguration"));
				}
			}
		}

		// Writes an If/Else/EndIf block that links the conditional confirm dialog's visibility to
		// the ConfirmationRequired variable at run time. When HasConditionalConfirm is false,
		// nothing is written.
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				sb.AppendLine("If &" + this.Properties.GetPropertyValueString("ConfirmationRequired") + " = True");
				// The dialog is referenced by its resolved control name, not by a "&" variable,
				// because ConditionalConfirmDialog is declared as a control and not as a variable.
				sb.AppendLine(this.GetControlName("ConditionalConfirmDialog") + ".Visible = True");
				// When confirmation is required, the ConfirmationSubId variable is hidden while
				// the dialog is shown. The Else branch below changes only the dialog, so it leaves
				// the visibility of ConfirmationSubId as it was.
				sb.AppendLine("&" + this.Properties.GetPropertyValueString("ConfirmationSubId") + ".Visible = False");
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlName("ConditionalConfirmDialog") + ".Visible = False");
				sb.AppendLine("EndIf");
			}
		}

		// Appends Refresh-event initialization code for the action groups that lie anywhere below
		// this node. The ".//ActionGroup" selection is relative to this node, so nested groups are
		// included.
		protected void CodeInitializeComboActions(StringBuilder sb){
			
			// The foreach casts every selected element to ActionGroupNode. An element of another
			// type under that name would raise an InvalidCastException here.
			foreach (ActionGroupNode actionGroup in SelectElements(".//ActionGroup"))
			{
				// Groups for which IsInSameParent returns true are skipped, so they get no
				// initialization code at this point.
				if (!actionGroup.IsInSameParent()){
					// Append is used, not AppendLine, so the Initialize result is placed in the
					// builder exactly as returned. Line breaks between groups come only from that
					// returned text. The empty strings and the null index are passed to Initialize
					// together with Event_Type.Refresh.
					sb.Append(actionGroup.Initialize("", Event_Type.Refresh, "", (int?) null));
				}
			}
		}	
		
		// Emits the bulk check of all activities for Check-type security. GetSecurityCode returns
		// the authorization and call fragments through out parameters. When it returns false, no
		// security code is written.
		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			string authorizationCode;
			string callCode;
			int activityCount;

			if (this.GetSecurityCode(ActivityType_Enum.Check, out authorizationCode, out callCode, out activityCount))
			{
				// The activity list is created as a new SELDAZOActivityList before the
				// authorization code fills it. The bulk authorization call is then made on the
				// whole list, and only after that does the call code run.
				sb.AppendLine("&" + this.Properties.GetPropertyValueString("ActivityList") + " = new SELDAZOActivityList()");
				sb.AppendLine(authorizationCode);
				sb.AppendLine("SELDAZOIsAuthorizedActivityList.Call(&" + this.Properties.GetPropertyValueString("ActivityList") + ")");
				sb.AppendLine(callCode);
			}
		}
	}
}
