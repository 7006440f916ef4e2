/*
 * Builds the source text of a web form's Refresh and Start events and returns it as a string. The
 * attributes on the partial class declare the controls, methods and variables that this generated
 * text refers to by logical name, through GetControlDefName, GetMethodDefLine and
 * GetVariableDefName. Each generator fills one StringBuilder in three parts: the layout's own
 * event code first, then a body chosen by whether LayoutItem is itself a WebFormNode, and the
 * dynamic-layout standard code last. Every helper appends to that shared builder, so the order of
 * the calls is the order of the emitted statements. In the customized branch, the security start
 * and end calls bracket the body.
 */
using System.Text;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialog;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesGenerator;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DefaultValue;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.SELDAZOFilter;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls
	// Each ControlDef gives a logical name that the generators look up. GenerateStartEvent, for
	// example, resolves "TableConditionalConfirm" through GetControlDefName to hide the
	// confirmation table.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.ForAll, "PopOver_UC", true)]
	#endregion

	#region Methods
	[MethodDef("PopOverClearComponent", MethodType_Enum.Prefix, MethodVisibilityType_Enum.Self, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Prefix, MethodVisibilityType_Enum.ForAll, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Sufix_UserDefined, MethodVisibilityType_Enum.ExternalOrSelf, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Prefix, MethodVisibilityType_Enum.Self, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Prefix, MethodVisibilityType_Enum.ForAll, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Sufix_UserDefined, MethodVisibilityType_Enum.ExternalOrSelf, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Sufix_UserDefined, MethodVisibilityType_Enum.ExternalOrSelf, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Prefix, MethodVisibilityType_Enum.ForAll, "'ConfirmNo'", true)]
	#endregion

	#region Variables
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExternalOrSelf, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ExternalOrSelf, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ExternalOrSelf, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ExternalOrSelf, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ExternalOrSelf, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ExternalOrSelf, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ExternalOrSelf, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExternalOrSelf, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExternalOrSelf, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExternalOrSelf, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExternalOrSelf, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExternalOrSelf, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ExternalOrSelf, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExternalOrSelf, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ExternalOrSelf, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExternalOrSelf, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExternalOrSelf, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ExternalOrSelf, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExternalOrSelf, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExternalOrSelf, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[MethodDef("Refresh", MethodType_Enum.Prefix, MethodVisibilityType_Enum.Self, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Sufix_UserDefined, MethodVisibilityType_Enum.ExternalOrSelf, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Prefix, MethodVisibilityType_Enum.Self, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExternalOrSelf, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExternalOrSelf, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExternalOrSelf, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExternalOrSelf, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExternalOrSelf, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExternalOrSelf, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ExternalOrSelf, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExternalOrSelf, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ExternalOrSelf, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExternalOrSelf, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExternalOrSelf, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// Maps this generator to the "Refresh" MethodDef declared on the class. The returned
		// string is the complete Refresh event body.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			// When LayoutItem is a WebFormNode, the full initialization sequence is emitted.
			// Otherwise a shorter per-grid update sequence is used.
			bool isCustomizedLayout = this.LayoutItem is WebFormNode;

			// Layout-supplied Refresh code is appended before anything else, so it comes ahead of
			// the generated body in either branch.
			AppendEventCodeFromLayout(sb, "Refresh");

			if (isCustomizedLayout)
			{
				// Pairs with AppendEndObjectSecurityCode at the end of this branch. Every
				// statement appended in between falls inside the security wrapper.
				AppendStartObjectSecurityCode(sb);

				// The wizard SDT is loaded only when a wizard main node is found, so ordinary
				// forms emit no wizard code.
				if (this.GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sb);
				}
				// The leading "\r\n" starts the Do call on a new line, whatever the previous
				// helper left at the end of the builder.
				sb.AppendFormat("\r\nDo {0}", this.GetMethodDefLine("StartPage"));
				// These initialization steps run in a fixed order. Each writes its own block
				// before the per-grid updates that follow.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);

				// For each grid, the multiple-selection, run-time-selection and SDT update code is
				// emitted, followed by a blank line that separates the grids.
				foreach (BaseGridNode currentGrid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, currentGrid);
					CodeUpdateRunTimeSelection(sb, currentGrid);
					CodeUpdateSDTRoutines(sb, currentGrid);
					sb.AppendLine();
					if (HasRefreshOnMasterIn(currentGrid))
					{
						// The refresh-on-master variables go into a separate builder so the code
						// can first check whether anything was produced. If nothing was, no empty
						// If/EndIf block is emitted.
						StringBuilder sbFill = new StringBuilder();
						CreateVariablesRefreshOnMasterIn(currentGrid, sbFill);
						if (!string.IsNullOrEmpty(sbFill.ToString()))
						{
							// This wraps the refresh-on-master assignments so that they run only
							// when the request method is GET.
							sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sb.Append(sbFill);
							sb.AppendLine("EndIf");
						}
					}
				}
				CodeInitializeComboActions(sb);
				// Security checks and attribute SDT updates are appended after all the grid code.
				// They come before the user RefreshPage call, so that call runs last inside the
				// security wrapper.
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				sb.AppendFormat("\r\nDo {0}", this.GetMethodDefLine("RefreshPage"));
				sb.AppendLine();
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				// Without a customized layout, each grid gets its state and paging-control updates
				// in addition to the selection and SDT code. This branch emits no security wrapper
				// and no initialization.
				foreach (BaseGridNode currentGrid in this.SelectGrids())
				{
					CodeUpdateGridState(currentGrid, sb);
					CodeUpdatePagingControls(sb, currentGrid);
					CodeUpdateMultipleSelectionVariables(sb, currentGrid);
					CodeUpdateRunTimeSelection(sb, currentGrid);
					CodeUpdateSDTRoutines(sb, currentGrid);
				}
				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				// The order here differs from the customized branch: attribute SDT updates come
				// before the security checks. The RefreshPage call is still emitted last.
				CodeCheckAllSecurity(sb);
				sb.AppendFormat("\r\nDo {0}", this.GetMethodDefLine("RefreshPage"));
			}

			// Dynamic-layout code is appended after both branches, so it is the final part of the
			// Refresh event.
			AppendDynamicLayoutStandardCode(sb, "Refresh");
			return sb.ToString();
		}

		// Maps this generator to the "Start" MethodDef. It follows the same layout-first, branch,
		// dynamic-layout-last shape as the Refresh generator.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			bool isCustomizedLayout = this.LayoutItem is WebFormNode;
			AppendEventCodeFromLayout(sb, "Start");

			if (isCustomizedLayout)
			{
				// Security start is appended immediately after the layout code. Every later Start
				// statement in this branch sits inside it, up to AppendEndObjectSecurityCode.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// Here the wizard SDT load depends on IsInsideWizard, whereas Refresh checks
				// GetWizardMainNode. Either way, it is appended after the wizard main and step
				// start code.
				if (this.IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// The OpenPage call is emitted after the wizard code and before grid
				// initialization. AppendLine ends it with a line break, so it needs no leading
				// "\r\n".
				sb.AppendLine("Do " + this.GetMethodDefLine("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				// Forms with a conditional confirm get a statement that hides the confirmation
				// table when the page starts.
				if (this.HasConditionalConfirm())
				{
					sb.AppendLine(this.GetControlDefName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Pop-over control code is emitted only when the form has pop-over controls.
				if (this.HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// The activity-log trace is appended after all UI setup and just before the
				// closing security code, using the form's full name.
				TraceActivityLogHelper(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetFullName(), sb);
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				// In this branch all initialization is appended before the GET check. Its output
				// therefore lands outside the GET-only block and is not tied to the request
				// method.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens a block that applies only to GET requests, using the name resolved for the
				// "HttpRequest" variable. It is closed by the "EndIf" appended further down.
				sb.AppendLine(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", this.GetVariableDefName("HttpRequest")));
				// Security start, the OpenPage call, the inbound filter relations and the
				// activity-log trace are all emitted inside the GET-only block.
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine(string.Format("\r\n\tDo {0}", this.GetMethodDefLine("OpenPage")));
				// Each grid may add inbound filter relations. The method name suggests the helper
				// emits nothing for grids that need none.
				foreach (BaseGridNode currentGrid in this.SelectGrids())
				{
					AppendInBoundFilterRelationsIfNeeded(currentGrid, sb);
				}

				TraceActivityLogHelper(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetFullName(), sb);
				AppendEndObjectSecurityCode(sb);
				sb.Append("\r\nEndIf");
				// StartPage is appended after "EndIf", so the generated call sits outside the
				// GET-only block, unlike OpenPage.
				sb.AppendFormat("\r\nDo {0}", this.GetMethodDefLine("StartPage"));
			}

			// Dynamic-layout Start code comes last, after both branches.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}

		
	}
}
