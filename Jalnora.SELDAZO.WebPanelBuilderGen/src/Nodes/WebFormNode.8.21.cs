/*
 * Builds the source text of a web form's Start event by appending code fragments, in a fixed
 * order, to a single StringBuilder. GenerateStartEvent first adds the layout's own Start code. It
 * then picks one of two sequences, depending on what UsesSimpleStartEvent returns for the part's
 * root node, and always ends with the dynamic layout standard code. The simple sequence emits
 * security, wizard, page-opening, grid, confirmation, separator, attribute-section, pop-over and
 * activity-log code, then grid settings. The other sequence puts the security, OpenPage,
 * grid-level and activity-log code inside an If block that runs only for GET requests, then calls
 * StartPage. Each private helper here appends one kind of fragment to the builder it is given.
 */
using System;
using System.Linq;
using System.Text;
using System.CodeDom.Compiler;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ServiceWidgetContent.ActionButtonsToolbar;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Artech.Udm.Framework.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Code;
using Artech.Common.Framework.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition is the key that the generator code passes to
	// GetControlName, GetMethodName or GetVariableName. For example, "TableConditionalConfirm" and
	// "OpenPage" are looked up this way in GenerateStartEvent. The "Start" method definition is
	// the one that GenerateStartEvent is bound to through its implementer attribute.
	[ControlDef(@"ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"I_ButtonConfirmYes", true)]
	[ControlDef(@"ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"I_ButtonConfirmNo", true)]
	[ControlDef(@"LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"LineSeparatorUserControl", true)]
	[ControlDef(@"ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"ContextHelpUserControl", true)]
	[ControlDef(@"Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"Section_CondConf_Dialog", true)]
	[ControlDef(@"Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef(@"PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"PopOver_Section", true)]
	[ControlDef(@"Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"Section_CondConf_Dialog_Inner", true)]
	[ControlDef(@"Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"Confirm_Hidden_ActionsTable", true)]
	[ControlDef(@"TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"TableConditionalConfirm", true)]
	[MethodDef(@"RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_RefreshPage'", false)]
	[MethodDef(@"ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'ConfirmNo'", true)]
	[MethodDef(@"OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_OpenPage'", false)]
	[MethodDef(@"StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_StartPage'", false)]
	[MethodDef(@"ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"'ConfirmYes'", true)]
	[MethodDef(@"PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"PopOver_UC.ActivateComponent", true)]
	[MethodDef(@"PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"PopOver_UC.ClearComponent", true)]
	[MethodDef(@"GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef(@"UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, @"'U_WizardConfirm'", true)]
	[ControlDef(@"PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"PopOver_UC", true)]
	[NodeDefinition(@"WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = @"Title")]
	[ControlDef(@"PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, @"PopOver_WC", true)]
	[VariableDef(@"Message", VariableVisibilityType_Enum.Public, @"Message", false)]
	[VariableDef(@"TrnContext", VariableVisibilityType_Enum.Public, @"TrnContext", false)]
	[VariableDef(@"Window", VariableVisibilityType_Enum.Public, @"Window", false)]
	[VariableDef(@"MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, @"MultiRowCurrentIndex", true)]
	[VariableDef(@"InCollection", VariableVisibilityType_Enum.Private, @"InCollection", true)]
	[VariableDef(@"TrnContextAtt", VariableVisibilityType_Enum.Public, @"TrnContextAtt", false)]
	[VariableDef(@"ServerDateVariable", VariableVisibilityType_Enum.Public, @"ServerDateVariable", true)]
	[VariableDef(@"ServerNowVariable", VariableVisibilityType_Enum.Public, @"ServerNowVariable", true)]
	[VariableDef(@"GridStateFilterValue", VariableVisibilityType_Enum.Public, @"GridStateFilterValue", true)]
	[VariableDef(@"GridStateKey", VariableVisibilityType_Enum.Public, @"GridStateKey", true)]
	[VariableDef(@"GridState", VariableVisibilityType_Enum.Private, @"GridState", true)]
	[VariableDef(@"ActivityListItem", VariableVisibilityType_Enum.Private, @"ActivityListItem", true)]
	[VariableDef(@"ActivityList", VariableVisibilityType_Enum.Private, @"ActivityList", true)]
	[VariableDef(@"ConfirmationRequired", VariableVisibilityType_Enum.Public, @"ConfirmationRequired", true)]
	[VariableDef(@"ConfirmMessage", VariableVisibilityType_Enum.Public, @"ConfirmMessage", true)]
	[VariableDef(@"ConfirmationSubId", VariableVisibilityType_Enum.Private, @"ConfirmationSubId", true)]
	[VariableDef(@"LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, @"LineSeparatorControlsListItem", true)]
	[VariableDef(@"HttpRequest", VariableVisibilityType_Enum.Public, @"HttpRequest", false)]
	[VariableDef(@"LineSeparatorControlsList", VariableVisibilityType_Enum.Private, @"LineSeparatorControlsList", true)]
	[VariableDef(@"ContextualHelpControlsList", VariableVisibilityType_Enum.Private, @"ControlsList", true)]
	[VariableDef(@"ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, @"ControlsListItem", true)]
	[VariableDef(@"WizardData", VariableVisibilityType_Enum.Public, @"WizardData", true)]
	[VariableDef(@"ColumnTitle", VariableVisibilityType_Enum.Public, @"ColumnTitle", true)]
	[VariableDef(@"SelectedByDefault", VariableVisibilityType_Enum.Public, @"GridColumnSelectedByDefault", true)]
	[VariableDef(@"AttributeName", VariableVisibilityType_Enum.Public, @"AttributeName", true)]
	[VariableDef(@"GridColumns", VariableVisibilityType_Enum.Public, @"GridColumns", true)]
	[VariableDef(@"CurrentColumn", VariableVisibilityType_Enum.Public, @"CurrentColumn", true)]
	[VariableDef(@"GridColumn", VariableVisibilityType_Enum.Public, @"GridColumn", true)]
	[MethodDef(@"Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"Start", false)]
	[MethodDef(@"Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"Refresh", false)]
	[VariableDef(@"MultipleFilterItem", VariableVisibilityType_Enum.Public, @"MultipleFilterItem_{InternalName}", true)]
	[VariableDef(@"K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, @"K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef(@"K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, @"K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef(@"FoundColumn", VariableVisibilityType_Enum.Public, @"FoundColumn", true)]
	[VariableDef(@"StepCompleted", VariableVisibilityType_Enum.Public, @"WizardStepCompleted", true)]
	[VariableDef(@"SavedGridView", VariableVisibilityType_Enum.Public, @"SavedGridView", true)]
	[VariableDef(@"WizardItemIndex", VariableVisibilityType_Enum.Public, @"WizardItemIndex", true)]
	[VariableDef(@"WizardMainSDT", VariableVisibilityType_Enum.Public, @"WizardMainSDT", true)]
	[VariableDef(@"WizardItemInCollection", VariableVisibilityType_Enum.Public, @"WizardItemInCollection", true)]
	[VariableDef(@"PopOverControlsSDT", VariableVisibilityType_Enum.Public, @"PopOverControls", true)]
	[VariableDef(@"PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, @"PopOverControlsItem", true)]
	[VariableDef(@"PopOverSelectedUrl", VariableVisibilityType_Enum.Public, @"PopOverSelectedUrl", true)]
	[VariableDef(@"ActivityLogProperties")]
	[VariableDef(@"ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the complete Start event body as text. The order of appends matters, because the
		// generated code runs top to bottom: for example, OpenPage is emitted after the
		// start-of-security code and after the wizard code, but before grid initialization.
		[BaseDesignerNodeMethodImplementer(@"Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb;
			// The as-cast yields null when the root node is not a WebFormNode, and that value is
			// passed to UsesSimpleStartEvent unchanged.
			WebFormNode rootNode = Part.RootNode as WebFormNode;
			bool simpleStartEvent = UsesSimpleStartEvent(rootNode);
			sb = new StringBuilder();
			// The layout's own Start code comes first in both branches, ahead of any generated
			// initialization.
			AppendEventCodeFromLayout(sb, "Start");
			if (simpleStartEvent)
			{
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT load is emitted only for a form that sits inside a wizard. The
				// main-wizard and wizard-step start code above are appended in every case.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				// When a conditional confirm is configured, its table starts hidden in the
				// generated page.
				if (HasConditionalConfirm())
				{
					sb.AppendLine(GetControlName(@"TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// The activity log is emitted before the end-of-security code, so it falls inside
				// the block opened by AppendStartObjectSecurityCode.
				AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				// Grid settings are appended after the security block has been closed.
				AppendGridSettingsInitializationCode(sb);
			}
			else
			{
				// In this branch, initialization of confirmation, grids, attributes, multiple
				// selection, variables and standalone actions is emitted before the GET check, so
				// it runs on every request.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetVariableName(@"HttpRequest")));
				AppendStartObjectSecurityCode(sb);
				// The tab indents the OpenPage call inside the If block. The result is a blank
				// line followed by a tab and "Do " and the name that GetMethodName returns.
				sb.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));
				// Each grid appends its own level variable code inside the GET block.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendLevelVariableCode(sb);
				}
				AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				sb.Append("\r\nEndIf");
				// StartPage is called after EndIf, so it runs for every request method.
				sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}
			// The dynamic layout standard code closes the event in both branches.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// For each grid, emits a row back-colour style and, for rotated grids, hides the settings
		// outer table and may set the settings label caption.
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// The direct cast requires Part to be a FormDesignerPart. These settings supply the
			// caption and object description used below.
			WebPanelDesignerSettings wpSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (var grid in SelectGrids())
			{
				// WebFormGenerator belongs to this node, not to the grid, so when it is not IH
				// every grid is skipped and nothing is appended.
				if (WebFormGenerator != WebFormGenerators_Enum.IH)
				{
					continue;
				}
				// Each grid's BackColorStyle is set to the literal 3, written into the generated
				// code as is.
				sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));
				if (grid.IsRotate())
				{
					sb.Append("\r\n" + grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
					// With an empty or null object description, no caption is set for this grid,
					// but its outer table has already been hidden above.
					if(String.IsNullOrEmpty(wpSettings.gridObjectDescription)){
					{
						continue;
					}
					}
					// Only static grids get a caption line.
					if(grid.IsStatic()){
					{
						// The caption value is built as the caption in quotes, plus an
						// exclamation-marked literal that holds a space and the description. For
						// example, gridCaption "Grid" and description "Orders" produce: label
						// name, then .Caption = "Grid" + !" Orders". The values are inserted
						// unescaped.
						sb.Append("\r\n" + grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + wpSettings.gridCaption + "\" + !\" " + wpSettings.gridObjectDescription + "\"");
					}
					}
				}
			}
		}

		// Forwards to the three-argument overload, passing this node and false.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			AppendPopOverControlsCode(sb, this, false);
		}

		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Each element matched by "//Attributes" is cast to AttributesNode by the foreach, and
			// its section initialization code is appended in match order.
			foreach (AttributesNode attrNode in SelectElements("//Attributes"))
			AppendAttributesSectionInitializationCode(attrNode, sb);
		}
	}
}
