/*
 * Builds, as text, the generated source of a web form's Refresh and Start events. Each generator
 * starts from a new StringBuilder, adds the layout's own code for that event, then takes one of
 * two paths depending on whether the form root is a component. Both paths end by adding the
 * dynamic layout's standard code for the same event. The class attributes pair keys with names.
 * The generators look these up through GetMethodName, GetControlName and GetVariableName using the
 * same keys, such as StartPage, RefreshPage, OpenPage, TableConditionalConfirm and HttpRequest.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Cache;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Utils;
using Jalnora.Common.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Repository;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces.DynamicLayout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Workarounds;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using LanviRa.Resources;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every key passed to GetMethodName, GetControlName or GetVariableName in the generators below
	// is declared here. Renaming or removing one of these entries changes or breaks the text those
	// lookups produce.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Static, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Static, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Static, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Static, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Routine, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "PopOver_Section", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WebUI, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.InputOutput, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InputOutput, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InputOutput, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.HelperVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.HelperVariable, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InputOutput, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InputOutput, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.HelperVariable, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InputOutput, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InputOutput, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InputOutput, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InputOutput, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.HelperVariable, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.HelperVariable, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.HelperVariable, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.HelperVariable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InputOutput, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InputOutput, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InputOutput, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.HelperVariable, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InputOutput, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InputOutput, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InputOutput, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InputOutput, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InputOutput, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InputOutput, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InputOutput, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InputOutput, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InputOutput, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InputOutput, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InputOutput, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InputOutput, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InputOutput, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InputOutput, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InputOutput, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InputOutput, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InputOutput, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InputOutput, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InputOutput, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region Generators

		/// <summary>
		/// This method contains the information that will be generated for the Refresh event. 
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Refresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			StringBuilder source = null;
			// The `as` cast gives null when FormRoot is not a WebFormNode, and that null is what
			// IsComponent then receives. The resulting flag picks between the two code sequences
			// below.
			bool isComponent = IsComponent(GetRunTimeNode().FormRoot as WebFormNode);

			source = new StringBuilder();
			// The layout's Refresh code comes first on both paths, so it always precedes the code
			// generated here.
			AppendEventCodeFromLayout(source, "Refresh");
			if (isComponent)
			{
				// On the component path, everything up to AppendEndObjectSecurityCode is enclosed
				// between the start and end security code. The non-component Refresh path has no
				// such wrapper.
				AppendStartObjectSecurityCode(source);
				// The wizard SDT load is added only when a wizard main node exists. Because it is
				// appended before the StartPage call, it appears ahead of that call in the output.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(source);
				}
				// The leading line break puts the Do statement on its own line. On this path
				// StartPage is called before the grids, attributes and variables are initialized,
				// whereas the non-component Refresh path never calls StartPage.
				source.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
				InitializeConditionalConfirm(source);
				CodeGridsInitialization(source);
				AppendMultipleSelectionInitializationCode(source);
				CodeAttributesInitialization(source);
				CodeVariablesInitialization(source);
				CodeInitializeStandAloneActionsRefresh(source);

				// For each grid, selection variables, run-time selection and SDT routines are
				// emitted in that fixed order, followed by a blank line.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(source, grid);
					CodeUpdateRunTimeSelection(source, grid);
					CodeUpdateSDTRoutines(source, grid);
					source.AppendLine();
					if (grid.HasGetRequestRefreshCode())
					{
						// The grid's GET-request code is collected in a separate builder first.
						// This lets the If/EndIf wrapper be skipped when nothing was produced: a
						// grid that reports refresh code but writes an empty string adds no
						// conditional block at all.
						StringBuilder getRequestSource = new StringBuilder();
						grid.AppendGetRequestRefreshCode(getRequestSource);
						if (!string.IsNullOrEmpty(getRequestSource.ToString()))
						{
							// The grid's code is placed inside a test on the request method, so it
							// runs only for GET requests.
							source.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							source.Append(getRequestSource);
							source.AppendLine("EndIf");
						}
					}
				}
				CodeInitializeComboActions(source);
				CodeCheckAllSecurity(source);
				CodeUpdateAttributesSDTRoutines(source);
				// RefreshPage is called after security checks and attribute SDT updates. The
				// AppendLine that follows ends the line before the closing security code.
				source.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
				source.AppendLine();
				AppendEndObjectSecurityCode(source);
			}
			else
			{
				// Only the non-component path appends each grid's own refresh code and
				// paging-control updates. It does this before the same selection and SDT updates
				// used on the component path.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendRefreshEventCode(source);
					CodeUpdatePagingControls(source, grid);
					CodeUpdateMultipleSelectionVariables(source, grid);
					CodeUpdateRunTimeSelection(source, grid);
					CodeUpdateSDTRoutines(source, grid);
				}
				// Where the component path emits a full conditional-confirm initialization, this
				// path emits only the update of its variables.
				CodeUpdateConditionalConfirmVariables(source);
				CodeInitializeComboActions(source);
				// The order here differs from the component path: attribute SDT routines come
				// before the security checks rather than after them.
				CodeUpdateAttributesSDTRoutines(source);
				CodeCheckAllSecurity(source);
				source.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
			}
			// The dynamic layout's standard code is appended last on both paths, so it follows the
			// RefreshPage call in the output.
			AppendDynamicLayoutStandardCode(source, "Refresh");
			return source.ToString();
		}

		/// <summary>
		/// This method contains the information that will be generated for the Start event. 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder source = null;
			// As in the Refresh generator, the component flag comes from the run-time node's form
			// root, and it selects one of two emission sequences.
			bool isComponent = IsComponent(GetRunTimeNode().FormRoot as WebFormNode);

			source = new StringBuilder();
			// The layout's Start code leads the output on both paths.
			AppendEventCodeFromLayout(source, "Start");
			if (isComponent)
			{
				AppendStartObjectSecurityCode(source);
				// Grid rows-per-page setup and the wizard main and step code are emitted before
				// the page-opening call. The wizard SDT load is added only when IsInsideWizard
				// holds; the Refresh generator instead tests for a wizard main node.
				AppendInitializeGridRowsPerPageCode(source);
				AppendWizardMainStartCode(source);
				AppendWizardStepStartCode(source);
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(source);
				}
				// AppendLine ends the statement here, whereas the Refresh generator adds the line
				// break before its Do statements.
				source.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(source);
				AppendStandaloneActionStartEventInitializationCode(source);
				source.AppendLine();
				// When the form has a conditional confirm, its table is hidden at start, so the
				// confirm block is not shown until something else makes it visible.
				if (HasConditionalConfirm())
				{
					source.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(source);
				AppendAttributesSectionsInitializationCode(source);
				// PopOver control code is emitted only when the form has PopOver controls, so
				// forms without them get no such lines.
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(source);
				}
				// Activity log code is appended just before the closing security code, which keeps
				// it inside the security block on both paths.
				AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, source);
				AppendEndObjectSecurityCode(source);
			}
			else
			{
				// On the non-component path these initializations are emitted before the
				// request-method test. As a result, they are not limited by that test the way
				// OpenPage and the grid start code are.
				InitializeConditionalConfirm(source);
				CodeGridsInitialization(source);
				CodeAttributesInitialization(source);
				AppendMultipleSelectionInitializationCode(source);
				CodeVariablesInitialization(source);
				AppendStandaloneActionStartEventInitializationCode(source);
				// This opens a conditional block that lasts until EndIf. The request variable's
				// name comes from GetVariableName, and the block compares the method against
				// SELDAZOHttpMethod.Get.
				source.AppendLine(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
				// The security code, OpenPage and every grid's start code sit inside the GET-only
				// block. A GET request in the generated code therefore runs OpenPage and then
				// StartPage, while any other method skips straight to StartPage.
				AppendStartObjectSecurityCode(source);
				source.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));

				foreach (BaseGridNode grid in SelectGrids())
				{
					// Each grid adds its own start code, in the order SelectGrids returns the
					// grids.
					grid.AppendStartEventCode(source);
				}
				AppendActivityLogCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, source);
				AppendEndObjectSecurityCode(source);
				// EndIf closes the block opened by the request-method test. The statements after
				// it are therefore generated outside the GET condition.
				source.Append("\r\nEndIf");
				// StartPage is emitted after EndIf, so it is outside the request-method test. This
				// is the reverse of the component Start path, which calls only OpenPage.
				source.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}
			// As in Refresh, the dynamic layout's standard code for Start is appended last, after
			// every other part of the event.
			AppendDynamicLayoutStandardCode(source, "Start");
			return source.ToString();
		}
		#endregion
	}
}
