/*
 * Builds the GeneXus-style source text of the web form's Start event by appending generated lines
 * to a StringBuilder, one helper after another. The class attributes declare the variables,
 * controls and methods the node contributes, and the keys used with GetVariableName,
 * GetControlName and GetMethodName below match names declared there. GenerateStartEvent chooses
 * one of two code paths from the root node's IsStandardWebForm flag. Both paths begin with the
 * layout's own Start code and end with the dynamic layout code. The grid-settings and pop-over
 * helpers in this file are called only from the standard path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjProperties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a key with a visibility and a generated
	// name, and some generated names carry an {InternalName} placeholder. The method "Start"
	// declared here is the one GenerateStartEvent implements, and "OpenPage" and "StartPage" are
	// the user-defined subroutines that the generated Start code calls with Do.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExecuteClass, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExecuteClass, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ExecuteClass, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExecuteClass, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExecuteClass, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ExecuteClass, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ExecuteClass, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExecuteClass, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ExecuteClass, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExecuteClass, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExecuteClass, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ExecuteClass, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExecuteClass, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExecuteClass, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExecuteClass, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.ExecuteClass, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ExecuteClass, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExecuteClass, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ExecuteClass, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExecuteClass, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExecuteClass, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExecuteClass, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExecuteClass, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ExecuteClass, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ExecuteClass, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ExecuteClass, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ExecuteClass, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.ExecuteClass, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExecuteClass, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ExecuteClass, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExecuteClass, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ExecuteClass, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ExecuteClass, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExecuteClass, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExecuteClass, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExecuteClass, "PopOverControlsItem", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "PopOver_UC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.UserDefined, "LineSeparatorUserControl", true)]
	[MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExecuteClass, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Ties this generator to the "Start" MethodDef above and returns the whole event body as
		// one string.
		[BaseDesignerNodeMethodImplementer("Start")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			// The flag is read from the part's root node rather than from this instance, so the
			// branch follows the form-level setting.
			bool isStandardWebForm = (Part.RootNode as WebFormNode).IsStandardWebForm;

			StringBuilder sb = new StringBuilder();
			// Layout-defined Start code is appended first, so it comes before all generated code,
			// and AppendDynamicLayoutStandardCode closes the event at the end.
			AppendEventCodeFromLayout(sb, "Start");

			// Standard forms emit a fixed sequence: security start, transaction context, grid rows
			// per page, wizard setup, OpenPage, grid and action initialization, UI setup, activity
			// log, security end, grid settings and add-item modal setup.
			if (isStandardWebForm)
			{
				AppendStartObjectSecurityCode(sb);
				// Transaction context load code is emitted only when TrnContextHelper decides that
				// the KB object, together with the UpdateTransaction and UpdateWebPanel
				// properties, needs it.
				if (TrnContextHelper.RequiresTrnContext(Part.KBObject, WebFormProperties.UpdateTransaction.GetValue(Part.Properties), WebFormProperties.UpdateWebPanel.GetValue(Part.Properties)))
				{
					TrnContextHelper.AppendTrnContextLoadCode(sb, Part.KBObject);
				}
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT load is emitted after the main and step wizard start code, and
				// only when this form sits inside a wizard.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// OpenPage is called after security and wizard setup, so the user code in it sees
				// a loaded context, and it runs before the grids and actions are initialized.
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				// When a conditional confirm exists, its dialog control starts hidden.
				if (HasConditionalConfirm())
				{
					sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				if (HasPopOvers())
				{
					AppendPopOverControlsCode(sb);
				}
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);
				// The end-of-security code is appended after the activity log, so the log code
				// falls between the start and end security output.
				AppendEndObjectSecurityCode(sb);
				AppendGridSettingsInitializationCode(sb);
				// The add-item modal setup is emitted only when some control on the form has an
				// add item, and it receives the ModalWindow and ModalWebComponent control names.
				if (ContainsSELDAZOControlWithAddItem())
				{
					ModalWindowHelper.AppendAddItemInitializationCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				}
			}
			else
			{
				// Non-standard forms initialize confirm dialogs, grids, attributes, multiple
				// selection, variables and standalone actions unconditionally, before the HTTP
				// method test.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens a generated If on the request method. Everything up to the EndIf below
				// runs only for GET requests. For example, a POST still runs the initialization
				// above and StartPage, but it skips security, OpenPage, grid start code and the
				// activity log.
				sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine("Do " + GetMethodName("OpenPage"));

				// Each grid contributes its own Start code, placed after OpenPage inside the
				// GET-only block.
				foreach (BaseGridNode node in SelectGrids())
				{
					node.AppendStartEventCode(sb);
				}

				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);
				AppendEndObjectSecurityCode(sb);
				sb.AppendLine("EndIf");
				// StartPage is emitted after EndIf, so it runs on every request whatever the
				// method.
				sb.AppendLine("Do " + GetMethodName("StartPage"));
			}

			// The dynamic layout code is appended last on both paths.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// The settings are fetched once for all grids. The cast requires Part to be a
			// FormDesignerPart.
			WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// Every condition in the loop body is tested per grid, and later lines are skipped
			// through a chain of continue statements.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// This test does not depend on the grid, so when the generator is not Abstract the
				// loop emits nothing for any grid.
				if (WebFormGenerator != WebFormGenerators_Enum.Abstract)
					continue;

				sb.AppendLine();
				// Under the Abstract generator every grid gets this BackColorStyle line, even when
				// it has no grid settings.
				sb.AppendLine($"{grid.GetControlName("Grid")}.BackColorStyle = 3");
				// A grid without settings stops after the BackColorStyle line.
				if (!grid.HasGridSettings)
					continue;

				// The settings content table starts hidden. The caption line below needs both a
				// non-empty link suffix and ShowGridSettingsLabel. For example, a grid with
				// settings but an empty suffix ends up with only the BackColorStyle and Visible
				// lines.
				sb.AppendLine($"{grid.GetControlName("GridSettingsContentOuterTable")}.Visible = False");
				if (string.IsNullOrEmpty(webPanelSettings.GridSettingsLinkSuffix))
					continue;
				if (!grid.ShowGridSettingsLabel)
					continue;

				// Emits a caption expression that joins the configured caption literal with the
				// suffix literal, adding a space before the suffix, so the two are combined with +
				// in the generated code.
				sb.AppendLine($"{grid.GetControlName("GridSettingsLabel")}.Caption = \"{webPanelSettings.GridSettingsLinkCaption}\" + !\" {webPanelSettings.GridSettingsLinkSuffix}\"");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			// Pop-over code generation is handed to the shared helper, which receives this node
			// and a false flag. It is called only from the standard path when HasPopOvers is true.
			PopOverGeneratorHelper.AppendCodeForPopOvers(sb, this, false);
		}
	}
}
