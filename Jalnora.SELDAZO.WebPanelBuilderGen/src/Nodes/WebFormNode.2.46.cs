/*
 * Builds the source text of a web form's Refresh and Start events by appending code fragments to a
 * StringBuilder and returning the result. Each generator first appends event code taken from the
 * layout, then picks one of two sequences of fragments depending on whether IsRefreshCodeFilled is
 * true for the designer's root node, and finally appends the dynamic layout standard code for the
 * same event. Wherever object security code is emitted, the start fragment comes before the event
 * body and the end fragment after it. Generated method, variable and control names are resolved
 * through GetMethodCall, GetVariableName and GetControlName, using logical names declared in the
 * attributes on the class.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names declared in these attributes are the ones the generators below pass to
	// GetMethodCall, GetVariableName and GetControlName, such as "StartPage", "OpenPage",
	// "RefreshPage", "HttpRequest" and "TableConditionalConfirm".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,  CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType.SourceGenerator, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType.SourceGenerator, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType.SourceGenerator, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType.SourceGenerator, "Window", false)]
	[VariableDef("Message", VariableVisibilityType.SourceGenerator, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType.SourceGenerator, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.SourceGenerator, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.SourceGenerator, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.SourceGenerator, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.SourceGenerator, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.SourceGenerator, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.SourceGenerator, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.SourceGenerator, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.SourceGenerator, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType.SourceGenerator, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.SourceGenerator, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.SourceGenerator, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType.SourceGenerator, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.SourceGenerator, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.SourceGenerator, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType.CodeEvent, MethodVisibilityType.SourceGenerator, "Refresh", false)]
	[MethodDef("OpenPage", MethodType.UserRoutine, MethodVisibilityType.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType.CodeEvent, MethodVisibilityType.SourceGenerator, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.SourceGenerator, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.SourceGenerator, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType.SourceGenerator, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.SourceGenerator, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.SourceGenerator, "WizardItemInCollection", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType.CodeEvent, MethodVisibilityType.SourceGenerator, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.CodeEvent, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.UserRoutine, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType.CodeEvent, MethodVisibilityType.SourceGenerator, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType.CSHTML, ControlVisibilityType.SourceGenerator, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType.CodeEvent, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType.UserRoutine, MethodVisibilityType.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.UserRoutine, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType.CodeEvent, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.SourceGenerator, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType.SourceGenerator, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.SourceGenerator, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.SourceGenerator, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.SourceGenerator, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.SourceGenerator, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Returns the full Refresh event text. The fragment sequence is chosen once from
		// IsRefreshCodeFilled, and the two branches call many of the same helpers in different
		// orders.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The flag is read from the designer's root node, cast to WebFormNode, not from this
			// instance.
			bool bIsRefreshCodeFilled = IsRefreshCodeFilled(this.Designer.RootNode as WebFormNode);
			StringBuilder builder = new StringBuilder();
			// Layout-supplied Refresh code is appended first, so it comes before everything
			// generated below.
			AppendEventCodeFromLayout(builder, "Refresh");

			if (bIsRefreshCodeFilled)
			{
				// Opens the security block that AppendEndObjectSecurityCode closes at the end of
				// this branch. Every fragment in between is emitted inside it.
				this.AppendStartObjectSecurityCode(builder);

				// Wizard SDT loading is emitted only when a wizard main node exists.
				if (this.GetWizardMainNode() != null)
				{
					this.AppendWizardSDTLoad(builder);
				}
				// In this branch the StartPage user routine is called from Refresh, before the
				// grid, attribute and variable initialization code.
				builder.AppendFormat("\r\nDo {0}", this.GetMethodCall("StartPage"));

				this.InitializeConditionalConfirm(builder);
				this.CodeGridsInitialization(builder);
				this.AppendMultipleSelectionInitializationCode(builder);
				CodeAttributesInitialization(builder);
				this.CodeVariablesInitialization(builder);
				this.CodeInitializeStandAloneActionsRefresh(builder);

				// A new builder is created for each grid, so filter code from one grid cannot
				// carry over to the next.
				StringBuilder filterCodebuilder;
				// For every grid, the multiple selection, run-time selection and SDT update code
				// is appended, followed by a blank line.
				foreach (BaseGridNode gridNode in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(builder, gridNode);
					CodeUpdateRunTimeSelection(builder, gridNode);
					CodeUpdateSDTRoutines(builder, gridNode);
					builder.AppendLine();

					// Filter code is collected only for nodes whose IsGrid is true.
					if (gridNode.IsGrid)
					{
						filterCodebuilder = new StringBuilder();
						gridNode.AppendFilterCode(filterCodebuilder);
						// The If/EndIf wrapper is written only when the grid produced filter code,
						// so a grid without filters adds no empty conditional.
						if (!String.IsNullOrEmpty(filterCodebuilder.ToString()))
						{
							// The filter code runs only on GET requests. Here the variable is
							// written literally as &HttpRequest and compared with HttpMethod.Get,
							// whereas the Start event resolves the name through GetVariableName
							// and uses K2BHttpMethod.Get.
							builder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							builder.Append(filterCodebuilder.ToString());
							builder.AppendLine("EndIf");
						}
					}
				}

				CodeInitializeComboActions(builder);
				this.CodeCheckAllSecurity(builder);
				this.CodeUpdateAttributesSDTRoutines(builder);
				// RefreshPage is called after the security check and the attribute SDT routines,
				// so it runs on state that is already updated. The security block is then closed.
				builder.AppendFormat("\r\nDo {0}", this.GetMethodCall("RefreshPage"));
				builder.AppendLine();
				this.AppendEndObjectSecurityCode(builder);
			}
			else
			{
				// Each grid appends its own refresh code first, then paging controls, then the
				// selection and SDT updates.
				foreach (BaseGridNode oGrid in this.SelectGrids())
				{
					oGrid.AppendRefreshEventCode(builder);
					CodeUpdatePagingControls(builder, oGrid);
					CodeUpdateMultipleSelectionVariables(builder, oGrid);
					CodeUpdateRunTimeSelection(builder, oGrid);
					CodeUpdateSDTRoutines(builder, oGrid);
				}

				// After all grids are processed, the conditional confirm variables are updated and
				// the combo actions are initialized.
				CodeUpdateConditionalConfirmVariables(builder);
				CodeInitializeComboActions(builder);
				// In this branch the attribute SDT routines come before the security check, the
				// reverse of the order in the other branch.
				this.CodeUpdateAttributesSDTRoutines(builder);
				this.CodeCheckAllSecurity(builder);
				builder.AppendFormat("\r\nDo {0}", this.GetMethodCall("RefreshPage"));
			}

			// Dynamic layout code is appended after either branch, so it is always the last part
			// of the Refresh event.
			AppendDynamicLayoutStandardCode(builder, "Refresh");
			return builder.ToString();
		}

		// Returns the full Start event text. It uses the same root-node flag as
		// GenerateRefreshEvent to choose between two fragment sequences.
		[BaseDesignerNodeMethodImplementer("Start")]

		public string GenerateStartEvent()
		{
			bool bIsRefreshCodeFilled = IsRefreshCodeFilled(this.Designer.RootNode as WebFormNode);
			StringBuilder builder = new StringBuilder();
			// Layout-supplied Start code is appended before the generated fragments.
			AppendEventCodeFromLayout(builder, "Start");

			if (bIsRefreshCodeFilled)
			{
				this.AppendStartObjectSecurityCode(builder);
				// Grid rows-per-page and wizard start code are emitted before OpenPage is called.
				this.AppendInitializeGridRowsPerPageCode(builder);
				AppendWizardMainStartCode(builder);
				this.AppendWizardStepStartCode(builder);

				// The SDT load depends on IsInsideWizard here, while the Refresh event checks
				// GetWizardMainNode instead.
				if (this.IsInsideWizard())
				{
					this.AppendWizardSDTLoad(builder);
				}
				// OpenPage is called before grid and standalone action initialization, so those
				// fragments follow the user routine.
				builder.AppendLine("Do " + this.GetMethodCall("OpenPage"));

				this.AppendStartEventGridInitializationCode(builder);
				this.AppendStandaloneActionStartEventInitializationCode(builder);
				builder.AppendLine();

				// When a conditional confirm exists, its table control is hidden at start.
				if (HasConditionalConfirm())
				{
					builder.AppendLine(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				this.AppendLineSeparatorUserControlStartCode(builder);
				this.AppendAttributesSectionsInitializationCode(builder);

				// Pop-over code is emitted only when the form has pop-over controls.
				if (HasPopOverControls())
				{
					this.AppendPopOverControlsCode(builder);
				}

				// The activity log code is placed inside the security block, just before it
				// closes.
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Designer, builder);
				this.AppendEndObjectSecurityCode(builder);
			}
			else
			{
				// In this branch, initialization of confirm, grids, attributes, selection,
				// variables and standalone actions is emitted before the request check. This code
				// therefore runs on every request, not only on GET.
				this.InitializeConditionalConfirm(builder);
				this.CodeGridsInitialization(builder);
				CodeAttributesInitialization(builder);
				this.AppendMultipleSelectionInitializationCode(builder);
				this.CodeVariablesInitialization(builder);
				this.AppendStandaloneActionStartEventInitializationCode(builder);

				// Opens a conditional on the GET method, which is closed at the EndIf below.
				// Security, OpenPage, per-grid start code and activity logging all sit inside it.
				builder.AppendLine(String.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", this.GetVariableName("HttpRequest")));
				this.AppendStartObjectSecurityCode(builder);
				// The leading tab indents the OpenPage call inside the GET conditional.
				builder.AppendLine(String.Format("\r\n\tDo {0}", this.GetMethodCall("OpenPage")));

				foreach (BaseGridNode oGrid in SelectGrids())
				{
					oGrid.AppendStartEventCode(builder);
				}

				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.Designer, builder);
				this.AppendEndObjectSecurityCode(builder);
				builder.Append("\r\nEndIf");
				// StartPage is outside the conditional. For example, on a POST the generated Start
				// skips OpenPage and the grid start code but still calls StartPage.
				builder.AppendFormat("\r\nDo {0}", this.GetMethodCall("StartPage"));
			}

			// Dynamic layout code is appended last, after either branch.
			AppendDynamicLayoutStandardCode(builder, "Start");
			return builder.ToString();
		}
	}
}
