/*
 * Builds the GeneXus-style source text of a web form's Start event for a code generator, one
 * fragment at a time in a StringBuilder. The class attributes declare keys for the variables,
 * methods and controls that the generated code refers to. GenerateStartEvent first appends the
 * Start code supplied by the layout. It then follows one of two fixed fragment orders, depending
 * on whether the default parent form reports a dynamic layout. Both paths end with the same
 * standard dynamic-layout tail, and the result is returned as a single string.
 */
using System;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The key strings that GenerateStartEvent passes to GetVariableName, GetMethodName and
	// GetControlName match the first argument of these attributes, for example "HttpRequest",
	// "OpenPage", "StartPage", "TableConditionalConfirm", "ModalWindow" and "ModalWebComponent".
	// Renaming a key here without updating those calls leaves the lookups unmatched.
	[VariableDef("ColumnTitle", VariableVisibilityType.Local, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Local, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Local, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Local, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Local, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Local, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType.Local, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Local, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Local, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Local, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.ProtectedOverride, "Refresh", false)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.ProtectedOverride, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Local, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType.MethodGenerator, MethodVisibilityType.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType.MethodGenerator, MethodVisibilityType.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType.MethodGenerator, MethodVisibilityType.Private, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Local, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Local, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Local, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Local, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType.Local, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Local, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Local, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Local, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType.Local, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Local, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Local, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Local, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Local, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Local, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Local, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType.Local, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType.Local, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Local, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Local, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType.Component, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.ProtectedOverride, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.ProtectedOverride, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType.Component, ControlVisibilityType.Public, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Component, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Component, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType.MethodGenerator, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.ProtectedOverride, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.ProtectedOverride, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.ProtectedOverride, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType.Component, ControlVisibilityType.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Component, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType.Component, ControlVisibilityType.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType.Component, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType.Component, ControlVisibilityType.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType.Component, ControlVisibilityType.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType.Component, ControlVisibilityType.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType.Component, ControlVisibilityType.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType.Component, ControlVisibilityType.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType.Component, ControlVisibilityType.Public, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Event generators
		
		// Ties this generator to the "Start" key, which the MethodDef attributes above declare as
		// a ProtectedOverride event named Start.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The branch is chosen once, from the default parent's dynamic-layout property rather
			// than from this node's own settings, and the result holds for the whole event.
			bool hasDynamicLayout = (this.Node.DefaultParent() as WebFormNode).HasDynamicLayoutProperty();

			StringBuilder sb = new StringBuilder();
			// Layout-defined Start code comes first on both paths, so it precedes every generated
			// initialization step.
			AppendEventCodeFromLayout(sb, "Start");

			// On the dynamic path, the object-security start and end fragments bracket everything
			// between them. OpenPage, grids, confirm, separators, sections, pop-overs and activity
			// log all fall inside that bracket, while grid settings and the modal window code are
			// appended after it.
			if (hasDynamicLayout)
			{
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);

				// The wizard SDT load is emitted only for forms inside a wizard. It follows the
				// wizard main and step start code and precedes the OpenPage call.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}

				// Emits a "Do" statement calling the subroutine registered under "OpenPage"
				// (declared as 'U_OpenPage'). Here it runs unconditionally, unlike the other path,
				// where it sits inside the GET check.
				sb.AppendLine("Do " + this.GetMethodName("OpenPage"));

				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();

				// Forms with a conditional confirm get a line that sets the confirm table's
				// Visible to False at start.
				if (this.HasConditionalConfirm())
				{
					sb.AppendLine(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
				}

				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);

				// Pop-over control code is appended only when the form has pop-over controls, and
				// it sits before the activity-log fragment.
				if (this.HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}

				// The activity-log fragment is built from the form's activity-log class, value,
				// default items, items and object name. It is appended just before the security
				// end fragment on both paths.
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetActivityLogObjectName(), sb);
				AppendEndObjectSecurityCode(sb);
				AppendGridSettingsInitializationCode(sb);

				// Modal window start code is emitted only when a SELDAZO dynamic combo with an
				// add-item option is present. It receives the resolved names of both the modal
				// window control and its web component.
				if (ContainsSELDAZODynamiccomboControlWithAddItem())
				{
					AppendModalWindowStartCode(sb, this.GetControlName("ModalWindow"), this.GetControlName("ModalWebComponent"));
				}
			}
			else
			{
				// On the non-dynamic path, these initialization steps are emitted before the HTTP
				// method check, so in the generated event they run for every request method.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);

				// The leading "\r\n" puts a blank line before the If. The If compares the resolved
				// HttpRequest variable's Method with SELDAZOHttpMethod.Get, so the security,
				// OpenPage, grid and activity-log fragments up to EndIf apply only to GET
				// requests.
				sb.AppendLine(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", this.GetVariableName("HttpRequest")));
				AppendStartObjectSecurityCode(sb);
				// The tab indents the OpenPage call inside the If block. Security start code is
				// appended just before it, so the call falls inside the secured region.
				sb.AppendLine(String.Format("\r\n\tDo {0}", this.GetMethodName("OpenPage")));

				// Each grid returned by SelectGrids appends its own Start code, in the order
				// returned, after OpenPage and still inside the GET block.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendStartEventCode(sb);
				}

				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetActivityLogObjectName(), sb);
				AppendEndObjectSecurityCode(sb);

				// Append, not AppendLine, is used here because the following AppendFormat begins
				// with its own "\r\n". The StartPage call therefore lands on the next line, after
				// EndIf, and runs whatever the request method.
				sb.Append("\r\nEndIf");
				sb.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
			}

			// This standard dynamic-layout code is appended on both paths, including when
			// hasDynamicLayout is false, so it always forms the last fragment of the event.
			AppendDynamicLayoutStandardCode(sb, "Start");

			// The text is returned as accumulated, with no trailing newline added, so it ends with
			// whatever the last fragment wrote.
			return sb.ToString();
		}

		#endregion
	}
}
