/*
 * Builds the GeneXus source text of a generated web panel's Start event as one string.
 * GenerateStartEvent first appends any Start code taken from the current layout, then follows one
 * of two sequences depending on IsWizard, then appends dynamic-layout standard code. Both
 * sequences write into the same StringBuilder, so the output order is the order of the calls. The
 * class attributes declare the controls, methods and variables this node can emit, under ids such
 * as "OpenPage" and "TableConditionalConfirm". The code looks these ids up through GetMethodName,
 * GetControlName and GetVariableName instead of writing generated names directly.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Extensions;
using Artech.Core.InteropServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Stencil;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types.ExtensionMethods;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Connectivity.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Test;
using Jalnora.SELDAZO.Common.UI.RunContext;
using Jalnora.SELDAZO.ObjectDesigner.Common.SecurityUC;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionMethods;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs an id with a generated name. Some names
	// carry an {InternalName} token, such as "SELDAZOFilterValuesSDT_{InternalName}", so they vary
	// from node to node.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Event, ControlVisibilityType_Enum.InControlsMethod, "PopOver_UC", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.InTheme, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.InControlsMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InEvents, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.InTheme, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.InControlsMethod, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InEvents, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InEvents, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.InControlsMethod, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InGlobalVariables, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InGlobalVariables, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InGlobalVariables, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InGlobalVariables, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InGlobalVariables, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.InLocalVariables, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InGlobalVariables, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InGlobalVariables, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InGlobalVariables, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InGlobalVariables, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InGlobalVariables, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InGlobalVariables, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.InLocalVariables, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.InLocalVariables, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.InLocalVariables, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.InLocalVariables, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InGlobalVariables, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.InLocalVariables, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.InLocalVariables, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InGlobalVariables, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.InLocalVariables, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InGlobalVariables, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InGlobalVariables, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InGlobalVariables, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InGlobalVariables, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InGlobalVariables, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InGlobalVariables, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InGlobalVariables, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.InTheme, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InEvents, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.InTheme, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InGlobalVariables, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InGlobalVariables, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InGlobalVariables, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InGlobalVariables, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InGlobalVariables, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InGlobalVariables, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InGlobalVariables, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InGlobalVariables, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InGlobalVariables, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InGlobalVariables, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InGlobalVariables, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Ties this generator to the method declared above with the id "Start", whose generated
		// name is the Start event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// Read once, because the branch choice and every step under it depend on this single
			// value.
			bool isWizard = IsWizard();
			StringBuilder sb = new StringBuilder();
			// Runs before either branch, so Start code copied from the layout always comes first
			// in the generated event.
			AppendEventCodeFromLayout(sb, "Start");
			if (isWizard)
			{
				// Here the security start and end calls enclose every other wizard step, including
				// the OpenPage call and activity logging. Any step added to this branch should
				// stay between them.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// Only loads the wizard SDT when this panel sits inside a wizard. The pop-over
				// step further down uses the narrower ThisIsTheWizard check.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// Emits the call to the subroutine registered as "OpenPage". It follows the main
				// and step start code and comes before grid and standalone-action initialization.
				sb.Append("Do " + this.GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				AppendContextualHelpStartCode(sb);
				// The conditional-confirm table is hidden only when the node has a conditional
				// confirm, so panels without one never reference that control.
				if (HasConditionalConfirm())
				{
					// Builds the statement from the generated control name plus ".Visible=False",
					// e.g. "TableConditionalConfirm.Visible=False" when the name is unchanged.
					sb.Append(this.GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Pop-over controls are loaded only by the wizard node itself, not by panels that
				// are merely inside a wizard.
				if (ThisIsTheWizard())
				{
					AppendPopOverControlsCode(sb);
				}
				// Activity logging receives the node's class, value, default and custom items and
				// the full LCID. It runs just before security is closed.
				ActivityLogAdd(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetFullLCID(), sb);
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				// In the non-wizard branch these initializations come before the If written below,
				// so they apply to every request, GET or not.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens an If on the request's HTTP method. Everything appended up to the matching
				// EndIf runs only for GET requests: security, OpenPage, grid start code and
				// activity logging.
				sb.Append(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", this.GetVariableName("HttpRequest")));
				AppendStartObjectSecurityCode(sb);
				// The tab only indents the call inside the If block. The leading line break keeps
				// it on its own line.
				sb.Append(string.Format("\r\n\tDo {0}", this.GetMethodName("OpenPage")));
				// Appends start code once per grid returned by SelectGrids, in that order. With no
				// grids nothing is added.
				foreach (BaseGridNode grid in SelectGrids())
				{
					AppendGridStartCode(grid, sb);
				}
				ActivityLogAdd(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetFullLCID(), sb);
				AppendEndObjectSecurityCode(sb);
				// Closes the If opened above. Adding or removing code between them must keep this
				// pairing intact.
				sb.Append("\r\nEndIf");
				// Sits outside the If, so the "StartPage" subroutine is called on every request,
				// after the GET-only block.
				sb.AppendFormat("\r\nDo {0}", this.GetMethodName("StartPage"));
			}
			// Appended after both branches, so dynamic-layout standard code always ends the Start
			// event.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// Pop-over code is loaded for this node itself, passing false as the last argument.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			LoadPopOver(sb, this, false);
		}

		// Every Attributes element found by the "//Attributes" query, at any depth, gets its own
		// initialization code in the order returned. If none match, nothing is appended.
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode item in base.SelectElements("//Attributes"))
			{
				Initialize(item, sb);
			}
		}

		// Copies the part of the current layout's events source that belongs to one event
		// (methodId) into the generated code. Nothing is added unless the layout says it has
		// events code, the source is not blank, and a matching fragment exists.
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// A direct cast, so a layout object that is not a WebPanel raises an
			// InvalidCastException instead of being skipped.
			WebPanel webPanel = (WebPanel)FindCurrentLayout(GetLayoutObject());
			if (webPanel.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				string eventsCodeFromLayout = webPanel.Parts.Get<EventsPart>().Source;
				// Trimming first means a source made only of whitespace is treated as empty and
				// skipped.
				if (!string.IsNullOrEmpty(eventsCodeFromLayout.Trim()))
				{
					// Only the first parsed fragment whose parse id matches methodId for this
					// generator is used. If that fragment is not a MethodCode, the "as" cast
					// yields null and nothing is appended.
					MethodCode methodCode = CodeFragment.GetParsedEventLines(eventsCodeFromLayout).FirstOrDefault((CodeFragment x) => MethodsUtils.MatchParserId(GetGenerator(), x.ParseId, methodId)) as MethodCode;
					if (methodCode != null)
					{
						// Unconditional lines are appended before the grid-related ones, so they
						// come first in the generated event.
						AppendUnconditionalEventCodeFromLayout(sb, methodCode);
						AppendGridRelatedEventCodeFromLayout(sb, methodCode);
					}
				}
			}
		}
	}
}
