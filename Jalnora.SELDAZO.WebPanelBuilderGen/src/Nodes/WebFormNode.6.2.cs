/*
 * Generates lines of source text for a web panel node into a caller-supplied StringBuilder. The
 * lines cover loading multiple-selection grid items from XML, calling grid configuration, showing
 * or hiding a conditional confirmation dialog, initializing action groups and actions, and
 * checking activity authorization. Every helper appends only through AppendLine onto the same
 * builder. Calling them one after another therefore builds a single block of generated code whose
 * lines follow the call order. None of the helpers return a value, and a helper whose condition
 * fails writes nothing.
 */
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several names declared in these attributes match members that the helpers below write into
	// generated text, such as ConfirmationRequired, ConditionalConfirmDialog, ConfirmationSubId
	// and ActivityList.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.None, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.All, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.All, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.All, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.All, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.All, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.All, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.All, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.None, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.All, "GridState", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "PopOver_Section", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.All, "K2BT_ConfirmDialog", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.None, "ModalWindowOrigin", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.None, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.None, "ModalEventReturnValues", true)]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Native, MethodVisibilityType_Enum.UserProcedure, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Native, MethodVisibilityType_Enum.UserProcedure, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Native, MethodVisibilityType_Enum.UserProcedure, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Native, MethodVisibilityType_Enum.UserProcedure, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateMethod, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.PrivateMethod, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, Common.IForm, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, INodeIsVisibleProperty
	{
		// Writes one line that rebuilds the multiple-selection items variable from its XML
		// variable. Any other GridColumns type produces no output. For example, if Items is "Sel"
		// and XMLItems is "SelXml", the emitted line is "&Sel.FromXml(&SelXml)", with the "&"
		// prefix added to both names.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The type test is the only guard. A null GridColumns fails the "is" check, so nothing
			// is written rather than an exception being thrown.
			if (baseGridNode.GridColumns is MultipleSelectionNode)
			{
				AppendLine(sb, "&" + baseGridNode.GridColumns.Items + ".FromXml(&" + baseGridNode.GridColumns.XMLItems + ")");
			}
		}
		
		// Emits a "Do" call to the grid's ApplyGridConfiguration routine, but only for grids that
		// are GridNode or derived from it. Other BaseGridNode kinds get no configuration call in
		// the generated code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The "as" cast followed by a null check acts as a type test. A null baseGridNode also
			// gives null here, so it emits nothing instead of throwing.
			if (baseGridNode as GridNode != null)
			{
				AppendLine(sb, "Do " + baseGridNode.ApplyGridConfiguration);
			}
		}
		
		// Writes a six-line If/Else/EndIf block only when HasConditionalConfirm is true. When it
		// is false, the generated code never mentions the confirm dialog or the confirmation flag.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				// The condition tests the flag variable for True. In that branch the dialog is
				// made visible, and in the Else branch it is hidden.
				AppendLine(sb, "If &" + ConfirmationRequired + " = True");
				AppendLine(sb, ConditionalConfirmDialog + ".Visible = True");
				// Only the True branch changes ConfirmationSubId, hiding it. The Else branch
				// leaves its visibility as it was.
				AppendLine(sb, "&" + ConfirmationSubId + ".Visible = False");
				AppendLine(sb, "Else");
				AppendLine(sb, ConditionalConfirmDialog + ".Visible = False");
				AppendLine(sb, "EndIf");
			}
		}
		
		// For every ActionGroup element found by the ".//" path, which selects descendants at any
		// depth, appends the text returned by that group's refresh-time Initialize. The empty
		// string is passed as both the first and the last argument. When there are no groups,
		// nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(StringBuilder sb)
		{
			foreach (ActionGroupNode kEvent in SelectElements<ActionGroupNode>(".//ActionGroup"))
			{
				AppendLine(sb, kEvent.Initialize("", Event_Type.Refresh, ""));
			}
		}
		
		// Calls GetSecurityCode with 1 and writes code only when it returns true. In that case the
		// emitted sequence is: a new SELDAZOActivityList assigned to the ActivityList variable,
		// the returned name text, one SELDAZOIsAuthorizedActivityList call that passes the whole
		// list, and then the returned value text. The call must stay between the two returned
		// blocks so that it sits after the first and before the second.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			string name;
			string value;
			int listCount;
			// When GetSecurityCode returns false, no list is created and the out values are
			// ignored, so no authorization code appears.
			if (GetSecurityCode(1, out name, out value, out listCount))
			{
				AppendLine(sb, "&" + ActivityList + " = new SELDAZOActivityList()");
				AppendLine(sb, name);
				AppendLine(sb, "SELDAZOIsAuthorizedActivityList.Call(&" + ActivityList + ")");
				AppendLine(sb, value);
			}
		}
		
		// Builds start-time initialization in three passes, in this order: all ActionGroup
		// elements, then Action elements, then Actions elements. Each pass uses the two-argument
		// Initialize overload with Event_Type.Start and an empty first argument. Reordering the
		// passes changes the order of the emitted lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
		{
			// Groups are read as ActionGroupNode and later elements as IInitialize. This first
			// pass therefore depends on the concrete node type, while the other two passes accept
			// anything that implements the interface.
			foreach (ActionGroupNode group in SelectElements<ActionGroupNode>(".//ActionGroup"))
			{
				AppendLine(sb, group.Initialize("", Event_Type.Start));
			}
			// ".//Action" and ".//Actions" name different elements, so each of these passes
			// selects its own set. Either set can be empty, in which case that pass contributes no
			// lines.
			foreach (IInitialize kEvent in SelectElements<IInitialize>(".//Action"))
			{
				AppendLine(sb, kEvent.Initialize("", Event_Type.Start));
			}
			foreach (IInitialize kEvent in SelectElements<IInitialize>(".//Actions"))
			{
				AppendLine(sb, kEvent.Initialize("", Event_Type.Start));
			}
		}
		
	}
}
