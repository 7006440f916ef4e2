/*
 * Generates the source text of a web form's Start event and returns it as a string. The text is
 * built in one StringBuilder that each helper appends its lines to in turn, so the call order
 * decides the order of the statements in the generated event. The class attributes declare method,
 * variable and control keys, which the generating code passes to GetMethodName, GetVariableName
 * and GetControlName. GenerateStartEvent takes one of two paths: a shorter sequence for
 * multi-template programs that returns early, and a longer one that weighs wizard nesting,
 * application kind and web security before calling the shared initialization helpers.
 * AppendGridSettingsInitializationCode is one of those helpers and emits per-grid style and
 * settings-label lines.
 */
using System.Text;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#region Declared Methods and Events
// Each MethodDef, VariableDef and ControlDef registers a key that the generating code passes to
// GetMethodName, GetVariableName or GetControlName. For example, "StartPage" is the key used when
// emitting the Do call for the start routine, "HttpRequest" is used when testing the request
// method, and "ConditionalConfirmDialog" is used when hiding the confirm dialog.
[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "Start", false)]
[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "Refresh", false)]
[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "PopOver_UC.ClearComponent", true)]
[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "PopOver_UC.ActivateComponent", true)]
[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "GlobalEvents.K2BT_ModalCancelled", true)]
[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "GlobalEvents.K2BT_ModalConfirmed", true)]
[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedPublic, "K2BT_ModalWindow.OnClose", true)]
[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
#endregion
#region Declared Variables
[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.BPM, "PopOverControls", true)]
[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.BPM, "PopOverControlsItem", true)]
[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.BPM, "LineSeparatorControlsListItem", true)]
[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ProcBlock, "LineSeparatorControlsList", true)]
[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.BPM, "ControlsListItem", true)]
[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ProcBlock, "ControlsList", true)]
[VariableDef("GridState", VariableVisibilityType_Enum.ProcBlock, "GridState", true)]
[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.BPM, "GridStateFilterValue", true)]
[VariableDef("GridStateKey", VariableVisibilityType_Enum.BPM, "GridStateKey", true)]
[VariableDef("GridConfiguration", VariableVisibilityType_Enum.BPM, "GridConfiguration", true)]
[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.BPM, "SELDAZOFilterValuesSDT_{InternalName}", true)]
[VariableDef("GridColumns", VariableVisibilityType_Enum.BPM, "GridColumns", true)]
[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.BPM, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
[VariableDef("GridColumn", VariableVisibilityType_Enum.BPM, "GridColumn", true)]
[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ProcBlock, "MultiRowCurrentIndex", true)]
[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.BPM, "GridColumnSelectedByDefault", true)]
[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.BPM, "ModalWindowOrigin", true)]
[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.BPM, "ModalEventProgramName", true)]
[VariableDef("WizardData", VariableVisibilityType_Enum.BPM, "WizardData", true)]
[VariableDef("StepCompleted", VariableVisibilityType_Enum.BPM, "WizardStepCompleted", true)]
[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.BPM, "WizardMainSDT", true)]
[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.BPM, "WizardItemIndex", true)]
[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.BPM, "ModalEventReturnValues", true)]
[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.BPM, "WizardItemInCollection", true)]
[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.BPM, "PopOverSelectedUrl", true)]
[VariableDef("FoundColumn", VariableVisibilityType_Enum.BPM, "FoundColumn", true)]
[VariableDef("SavedGridView", VariableVisibilityType_Enum.BPM, "SavedGridView", true)]
[VariableDef("CurrentColumn", VariableVisibilityType_Enum.BPM, "CurrentColumn", true)]
[VariableDef("ColumnTitle", VariableVisibilityType_Enum.BPM, "ColumnTitle", true)]
[VariableDef("AttributeName", VariableVisibilityType_Enum.BPM, "AttributeName", true)]
[VariableDef("InCollection", VariableVisibilityType_Enum.ProcBlock, "InCollection", true)]
[VariableDef("ActivityLogProperty")]
[VariableDef("ActivityLogProperties")]
[VariableDef("Window", VariableVisibilityType_Enum.BPM, "Window", false)]
[VariableDef("TrnContext", VariableVisibilityType_Enum.BPM, "TrnContext", false)]
[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.BPM, "TrnContextAtt", false)]
[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.BPM, "MultipleFilterItem_{InternalName}", true)]
[VariableDef("ActivityList", VariableVisibilityType_Enum.ProcBlock, "ActivityList", true)]
[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ProcBlock, "ActivityListItem", true)]
[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.BPM, "ConfirmationRequired", true)]
[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ProcBlock, "ConfirmationSubId", true)]
[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.BPM, "ConfirmMessage", true)]
[VariableDef("Message", VariableVisibilityType_Enum.BPM, "Message", false)]
[VariableDef("HttpRequest", VariableVisibilityType_Enum.BPM, "HttpRequest", false)]
[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.BPM, "ServerDateVariable", true)]
[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.BPM, "ServerNowVariable", true)]
[VariableDef("Guid")]
[VariableDef("Session")]
[VariableDef("OutFile")]
#endregion
#region Declared Controls
[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
[ControlDef("ModalWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
[ControlDef("ModalWindow", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
#endregion
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
							InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IHTMLFormProcessor, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
								INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region BaseDesignerRootNode overridden members

		// Returns the generated Start event body. Multi-template programs get a fixed short
		// sequence and return early. Otherwise the layout's own Start code comes first, followed
		// by wizard, navigation, security, control, grid and confirm initialization. Activity
		// logging is appended last in both paths.
		[BaseDesignerNodeMethodImplementer("Start")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			StringBuilder sb;

			// In the multi-template path, variables and wizard data are set up before the layout
			// Start code, which is the reverse of the order used in the path below.
			if (ProgramNode.IsMultiTemplate)
			{
				sb = new StringBuilder();

				CodeVariablesInitialization(sb);

				AppendWizardSDTLoad(sb);

				// Attribute sections, the confirm dialog and grids are initialized here only for
				// forms built from an SDT.
				if (_isWebFormFromSDT)
				{
					AppendAttributesSectionsInitializationCode(sb);

					if (HasConditionalConfirm())
					{
						// Writes a plain assignment line so the dialog starts hidden; with a
						// control named Dlg this emits Dlg.Visible=False.
						sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
					}

					foreach (BaseGridNode gridNode in SelectGrids())
					{
						CodeGridsInitialization(sb);
					}
				}

				AppendEventCodeFromLayout(sb, "Start");

				AppendLineSeparatorUserControlStartCode(sb);

				AppendEndObjectSecurityCode(sb);

				// Logging is appended after every initialization statement, so it comes last in
				// the generated event.
				LogActivity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, _defaultCallDocumentItems, sb);

				return sb.ToString();
			}

			bool isInsideWizard = IsInsideWizard();
			// True only when the program's parent is a WebFormNode whose data consumer is a
			// Wizard. Because is binds tighter than &&, the ternary's condition is the whole
			// conjunction, and the null check short-circuits before ProgramNode.ParentNode is
			// read.
			bool isWizard = ((ProgramNode != null) && (ProgramNode.ParentNode as AbstractWebFormNode) is WebFormNode ? ((WebFormNode)(ProgramNode.ParentNode as AbstractWebFormNode)).DataConsumerNode is Wizard : false);
			sb = new StringBuilder();

			// In this path the layout's Start code is emitted before any generated initialization.
			AppendEventCodeFromLayout(sb, "Start");

			if (isInsideWizard)
			{
				CodeVariablesInitialization(sb);
			}

			// On wizard pages, wizard SDT loading is emitted before the attribute section setup.
			if (isWizard)
			{
				AppendWizardSDTLoad(sb);
				AppendAttributesSectionsInitializationCode(sb);
			}

			// Non-SD applications whose form is not built from an SDT only check whether a popover
			// must open. Every other case goes on to choose between the StartPage and OpenPage
			// routines.
			if (!ApplicationNode.IsSDApplication && !this._isWebFormFromSDT)
			{
				this.CheckOpenPopOverInStart(sb);
			}
			else
			{
				// Navigation calls are emitted only when the program has no source application.
				if (!ProgramNode.HasSourceApplication())
				{
					// The static Equals compares the two property values and treats two nulls as
					// equal. When the start object differs from the start web panel, StartPage is
					// called. When they match, OpenPage is called unless the form sits inside a
					// wizard, and in that case neither call is emitted.
					if (false == Equals(ProgramNodeProperties.StartObject.GetValue(ProgramNode), ProgramNodeProperties.StartWebPanel.GetValue(ProgramNode)))
					{
						sb.AppendLine("Do " + GetMethodName("StartPage"));
					}
					else if (!IsInsideWizard())
					{
						sb.AppendLine("Do " + GetMethodName("OpenPage"));
					}
				}
			}

			// For SD applications with web security, the start security statements are wrapped so
			// they run only when the HTTP request method is GET. The If and EndIf lines must stay
			// paired around AppendStartObjectSecurityCode.
			if (ApplicationNode.IsSDApplication && ApplicationNode.WebSecurity)
			{
				sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");

				AppendStartObjectSecurityCode(sb);

				sb.AppendLine("EndIf");
			}

			// End security code is skipped only when the application has no web security, is not
			// SD, and the form comes from an SDT.
			if (ApplicationNode.WebSecurity || ApplicationNode.IsSDApplication || !this._isWebFormFromSDT)
			{
				AppendEndObjectSecurityCode(sb);
			}

			// The helpers below run in a fixed order, and the generated statements follow that
			// same order: popover and separator controls, standalone actions, grid paging and
			// settings, multiple selection and attribute sections, then grid and dynamic layout
			// Start code and grid initialization.
			AppendPopOverControlsCode(sb);

			AppendLineSeparatorUserControlStartCode(sb);

			AppendStandaloneActionStartEventInitializationCode(sb);

			AppendInitializeGridRowsPerPageCode(sb);

			AppendGridSettingsInitializationCode(sb);

			AppendMultipleSelectionInitializationCode(sb);

			AppendAttributesSectionsInitializationCode(sb);

			AppendGridEventCodeFromLayout(_grids, sb, "Start");

			AppendDynamicLayoutStandardCode(sb, "Start");

			AppendStartEventGridInitializationCode(sb);

			// Wizard step start code is added only when ContainsSELDAZOControlWithAddItem returns
			// true.
			if (ContainsSELDAZOControlWithAddItem())
			{
				AppendWizardStepStartCode(sb);
			}

			if (HasConditionalConfirm())
			{
				this.InitializeConditionalConfirm(sb);
			}

			AppendWizardMainStartCode(sb);

			LogActivity(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, _defaultCallDocumentItems, sb);

			return sb.ToString();
		}
		#endregion

		// Emits grid settings lines only when the web form generator is Abstract; for any other
		// generator every grid is skipped. For each grid it sets BackColorStyle. For grids with
		// settings it also hides the settings content table, and it sets the label caption when an
		// icon is configured and the label is shown.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// The Part is cast to FormDesignerPart to read the designer settings, which are read
			// once and shared by every grid in the loop.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode gridNode in SelectGrids())
			{
				if (WebFormGenerator != WebFormGenerators_Enum.Abstract)
				{
					continue;
				}

				sb.AppendLine();
				// The style value is written into the generated line as a literal; for a grid
				// control named Grid1 this emits Grid1.BackColorStyle = 3.
				sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", gridNode.GetControlName("Grid"), 3));

				// The checks below stop at the first unmet condition, so a grid without settings
				// gets only the blank line and the BackColorStyle line.
				if (!gridNode.HasGridSettings)
				{
					continue;
				}

				sb.AppendLine(gridNode.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");

				// A null or empty icon skips the caption even when the label is shown, and the
				// content table stays hidden either way.
				if (string.IsNullOrEmpty(settings.GridSettingsIcon))
				{
					continue;
				}

				if (!gridNode.ShowGridSettingsLabel)
				{
					continue;
				}

				// The caption joins the configured text with the icon, which is written as a
				// !-prefixed literal preceded by a space. For example, caption Settings and icon
				// gear on a label control named Label give Label.Caption = "Settings" + !" gear".
				sb.AppendLine(gridNode.GetControlName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsCaption + "\" + !\" " + settings.GridSettingsIcon + "\"");
			}
		}
	}
}
