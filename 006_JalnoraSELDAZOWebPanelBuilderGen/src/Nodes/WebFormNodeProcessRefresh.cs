using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Nodo Form
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HiddenNew, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Start", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Implicit, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Explicit, MethodVisibilityType_Enum.Overridable, "'U_WizardConfirm'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Explicit, MethodVisibilityType_Enum.Overridable, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Explicit, MethodVisibilityType_Enum.Overridable, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Explicit, MethodVisibilityType_Enum.Overridable, "'U_RefreshPage'", false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HiddenNew, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HiddenNew, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.HiddenNew, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.HiddenNew, "WizardStepCompleted", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HiddenNew, "GridStateFilterValue", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.HiddenNew, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HiddenNew, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HiddenNew, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HiddenNew, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.HiddenNew, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HiddenNew, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.HiddenNew, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HiddenNew, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.HiddenNew, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HiddenNew, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.HiddenNew, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.HiddenNew, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HiddenNew, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HiddenNew, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.HiddenNew, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HiddenNew, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HiddenNew, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HiddenNew, "ModalEventProgramName", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HiddenNew, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.HiddenNew, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.HiddenNew, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.HiddenNew, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HiddenNew, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HiddenNew, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HiddenNew, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.HiddenNew, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.HiddenNew, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.HiddenNew, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.HiddenNew, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.HiddenNew, "GridColumns", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Refresh event

		/// <summary>
		/// Genera el método Refresh
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public String GenerateRefreshEvent()
		{
			// Builds the script of the form's Refresh event. A main form emits the full sequence:
			// security, wizard load, start hook, initialisation, per-grid refresh, then the
			// refresh hook. Any other form emits only what must be redone on every refresh.
			StringBuilder sbRefresh;

			IEnumerator<BaseGridNode> grids;

			bool isMainForm = IsMainForm(RootNode.Parent as WebFormNode);

			sbRefresh = new StringBuilder();
			// Event code taken from the layout comes first, before any generated statements, in
			// both branches.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			if (isMainForm)
			{
				// Opens the object security block. Every later statement in this branch, up to the
				// end-security code, is emitted inside it.
				AppendStartObjectSecurityCode(sbRefresh);

				// The wizard SDT is loaded only when a wizard main node exists. It is loaded
				// before StartPage so that the hook can read wizard data.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}

				// StartPage runs before any grid, attribute or variable initialisation. Values set
				// by the user hook can be overwritten by the code emitted after it.
				sbRefresh.AppendLine("Do " + GetMethodCallName("StartPage"));

				InitializeConditionalConfirm(sbRefresh);

				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// The enumerator is disposed in the finally block even if a grid's generator
				// throws partway through the loop.
				grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						BaseGridNode gridNode = grids.Current;

						StringBuilder sbApplyCode;

						// Per grid, the order is fixed: multiple-selection variables, then grid
						// configuration, then SDT-based refresh code. Only after these come the
						// apply code and the grid's own refresh event.
						CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
						AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
						AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
						sbRefresh.AppendLine();

						if (gridNode.HasApplyCode())
						{
							// Generacion de codigo Apply
							sbApplyCode = new StringBuilder();
							gridNode.CodeApplyStatement(sbApplyCode);

							// A grid can report apply code and still write nothing. The check
							// avoids emitting an empty If/EndIf block.
							if (!String.IsNullOrEmpty(sbApplyCode.ToString()))
							{
								// Apply code is wrapped so it runs only on GET requests, that is
								// when the page is first loaded. Postback refreshes then keep
								// whatever the user changed since.
								sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
								sbRefresh.Append(sbApplyCode);
								sbRefresh.AppendLine("EndIf");
							}
						}

						gridNode.CodeRefreshEvent(sbRefresh);

						// SDT grids get their grid refresh code after the refresh event. Non-main
						// forms call it first for every grid type, before paging updates.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
						{
							gridNode.AppendGridRefreshCode(sbRefresh);
						}
					}
				}
				finally
				{
					if (grids != null) grids.Dispose();
				}

				CodeInitializeComboActions(sbRefresh);

				// Security is checked after combo actions are initialised, so checks apply to the
				// final action set. The non-main branch runs the attribute SDT routines first and
				// security after, so the relative order differs between the two branches.
				CodeCheckAllSecurity(sbRefresh);

				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);

				// The user RefreshPage hook runs last in the main branch, after the security check
				// and the visibility updates. User code can therefore override what the generated
				// code set.
				sbRefresh.AppendLine("Do " + GetMethodCallName("RefreshPage"));
				sbRefresh.AppendLine();
				// Closes the security block that was opened at the start of this branch.
				// Everything emitted in between falls inside it, so the open and close must stay
				// paired.
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						BaseGridNode gridNode = grids.Current;
						gridNode.AppendGridRefreshCode(sbRefresh);

						// Paging controls are updated only here, never in the main-form branch.
						CodeUpdatePagingControls(sbRefresh, gridNode);
						CodeUpdateMultipleSelectionVariables(sbRefresh, gridNode);
						AppendApplyGridConfigurationInvokation(sbRefresh, gridNode);
						AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, gridNode);
					}
				}
				finally
				{
					if (grids != null) grids.Dispose();
				}

				// Non-main forms only update the conditional-confirm variables, while main forms
				// initialise them before the grids. The variables must already exist when this
				// code runs.
				CodeUpdateConditionalConfirmVariables(sbRefresh);

				CodeInitializeComboActions(sbRefresh);

				CodeUpdateAttributesSDTRoutines(sbRefresh);

				CodeCheckAllSecurity(sbRefresh);

				sbRefresh.AppendLine("Do " + GetMethodCallName("RefreshPage"));
			}

			// Dynamic layout code is appended after both branches, so it always closes the event.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// Emits one UpdateVisibility call per action group, only when the generator is Web. Groups
		// nested anywhere inside a grid are excluded. No groups means nothing is appended.
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			IEnumerator<ActionGroupNode> groups;

			if (this.WebFormGenerator == WebFormGenerators_Enum.Web)
			{
				// The XPath-style pattern with ".//" selects action groups at any depth under this
				// form. The filter that follows then drops those whose ancestor is a grid.
				groups = SelectElements<ActionGroupNode>(".//ActionGroup")
					.Where(g => !g.IsInsideParentType<BaseGridNode>())
					.GetEnumerator();

				try
				{
					while (groups.MoveNext())
					{
						ActionGroupNode group = groups.Current;
						sbRefresh.AppendLine("Do " + group.GetMethodCallName("UpdateVisibility"));
					}
				}
				finally
				{
					if (groups != null) groups.Dispose();
				}
			}
		}
		#endregion
	}
}
