/*
 * Emits generated form code as text. Each protected method takes the shared StringBuilder, checks
 * one condition on the form or on a grid node, and appends lines of a procedural script language.
 * In that language '&' prefixes variable names, 'Do' calls a subroutine, and If/Else/EndIf form
 * blocks. When its condition fails, a method appends nothing, so a caller can invoke each one
 * without checking first. The methods keep no state of their own, so the order in which a caller
 * invokes them on the same builder fixes the order of the emitted lines. Variable names come from
 * GetPropertyValueString, keyed by names such as ActivityList, ConfirmationRequired and
 * ConfirmationSubId that the class's VariableDef attributes declare.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using System.Web;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Class responsible for generating the Code for the SELDAZO encapsulations.
	/// Includes initialization methods for the Encapsulated Methods and Events.
	/// As well as the method for the Events.
	/// </summary>
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region x_Methods

		#region Protected_Methods

		// Adds the paging update only for grids whose PagingType is WithBaseTable; other paging
		// types emit nothing. When LoadPagingOnFirst is also set, it resets the grid's next-page
		// flag and load counter right after the call. The script then starts from a state that
		// reports no further page.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.PagingType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// AppendFormat puts the line break before the text instead of after it. The Do
				// line therefore starts on a new line even when the builder's last text had no
				// trailing break. The subroutine name is whatever Initialize returns for this grid
				// and the UpdatePagingControls key.
				sb.AppendFormat("\r\nDo {0}", baseGridNode.Initialize<BaseGridNode>("UpdatePagingControls"));
				if (baseGridNode.LoadPagingOnFirst)
				{
					// HasNextPage and LoadCount hold the grid's variable names, and the '&' prefix
					// turns them into variable references. For a hypothetical name GridHasNext,
					// the emitted line is '&GridHasNext= False'.
					this.AppendLine(sb, "&" + baseGridNode.HasNextPage + "= False");
					this.AppendLine(sb, "&" + baseGridNode.LoadCount + "= 0"); // To Avoid SELDAZO Controls check when no more pages
				}
			}
		}

		// Emits a line that reloads the multiple-selection Items collection by calling FromXml
		// with the XMLItems variable as the argument. Only a grid whose action column is a
		// MultipleSelectionNode gets this line. Any other action column, including a null one,
		// fails the 'is' test and emits nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The action column is tested once and then cast twice: once for the Items name and
			// once for the XMLItems name. Both names come from the same node.
			if (baseGridNode.Columns.ActionColumn is MultipleSelectionNode)
				this.AppendLine(sb, "&" + ((MultipleSelectionNode)baseGridNode.Columns.ActionColumn).Items
														+ ".FromXml(&" + ((MultipleSelectionNode)baseGridNode.Columns.ActionColumn).XMLItems + ")");
		}

		// Emits a call to the grid's ApplyGridConfiguration subroutine only for GridNode
		// instances. Every other BaseGridNode subclass emits nothing. The subroutine name is
		// resolved through Initialize<GridNode>.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode is GridNode)
				this.AppendLine(sb, "Do " + baseGridNode.Initialize<GridNode>("ApplyGridConfiguration"));
		}

		// Runs only when HasConditionalConfirm reports a conditional confirm on this form. It
		// emits script that shows the ConditionalConfirmDialog control while the
		// ConfirmationRequired variable is True and hides it otherwise. It then hides the
		// ConfirmationSubId variable.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			if (this.HasConditionalConfirm())
			{
				// Both branches set Visible explicitly, so the dialog's visibility follows the
				// variable each time this generated script runs rather than keeping a value from
				// an earlier pass.
				this.AppendLine(sb, "If &" + this.GetPropertyValueString("ConfirmationRequired") + " = True");
				this.AppendLine(sb, this.Initialize(this.ConditionalConfirmDialog) + ".Visible = True");
				this.AppendLine(sb, "Else");
				this.AppendLine(sb, this.Initialize(this.ConditionalConfirmDialog) + ".Visible = False");
				this.AppendLine(sb, "EndIf");
				// This line is emitted after EndIf, outside both branches. ConfirmationSubId is
				// therefore hidden whatever ConfirmationRequired holds.
				this.AppendLine(sb, "&" + this.GetPropertyValueString("ConfirmationSubId") + ".Visible = False");
			}
		}


		// Appends the Refresh-event initialization code of each ActionGroup node matched by the
		// './/ActionGroup' selector. Each group's text is appended as-is with no separator, so any
		// line breaks must come from Initialize itself. An empty first argument is passed to
		// Initialize for every group.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeInitializeComboActions(StringBuilder sb)
		{
			foreach (ActionGroupNode group in this.SelectElements(".//ActionGroup"))
			{
				// Groups whose InLayout is false contribute no code. A form with no ActionGroup in
				// its layout therefore appends nothing here.
				if (group.InLayout)
					sb.Append(group.Initialize("", Event_Type.Refresh));
			}
		}

		// Wraps the activity-list authorization call in the security code that GetSecurityCode
		// supplies. codeIf is appended before the two generated lines and codeWhen after them, so
		// the list creation and the authorization call sit between the two fragments. When
		// GetSecurityCode returns false, nothing is appended at all.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			// These out parameters are filled by GetSecurityCode, and their text is appended only
			// when that call returns true.
			string codeIf, codeWhen;
			int cantParms;
			if (this.GetSecurityCode(1, out codeIf, out codeWhen, out cantParms))
			{
				// codeIf is appended with Append, not AppendLine, so any line break it needs must
				// already be part of the returned text.
				sb.Append(codeIf);
				// A new SELDAZOActivityList is assigned before the call. The authorization
				// procedure then receives a fresh list instead of whatever the variable held from
				// an earlier run.
				this.AppendLine(sb, "&" + this.GetPropertyValueString("ActivityList") + " = new SELDAZOActivityList()");
				// The list goes in as the '&' variable declared under the ActivityList key. The
				// called SELDAZOIsAuthorizedActivityList procedure therefore works on the same
				// variable the form owns.
				this.AppendLine(sb, "SELDAZOIsAuthorizedActivityList.Call(&" + this.GetPropertyValueString("ActivityList") + ")");
				// codeWhen closes the block that codeIf opened, so these two fragments must stay
				// on either side of the two generated lines.
				sb.Append(codeWhen);
			}
		}

		#endregion

		#endregion x_Metodos
	}
}
