/*
 * Generates the source text of a web form's Start event by appending code fragments to one
 * StringBuilder in a fixed order. UsesStructuredStartEvent, evaluated for the designer part's root
 * node, picks one of two layouts. The structured layout emits security, wizard, grid,
 * confirm-dialog, pop-over, activity-log and modal-window setup in sequence. The other layout
 * wraps security, page opening, per-grid start code and activity logging in a generated check for
 * an HTTP GET request, then always calls the StartPage routine. The private helpers at the end
 * each add one part of the structured layout. In both layouts the event code taken from the layout
 * comes first and the dynamic-layout code comes last.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys passed below to GetVariableName, GetControlName and GetMethodName, such as
	// "HttpRequest", "ConditionalConfirmDialog", "ModalWindow", "ModalWebComponent", "OpenPage"
	// and "StartPage", each appear as the first argument of one of these attributes.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExcludeFromInitialization, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.LayoutControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExcludeFromInitialization, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ExcludeFromInitialization, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExcludeFromInitialization, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ExcludeFromInitialization, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ExcludeFromInitialization, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExcludeFromInitialization, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExcludeFromInitialization, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExcludeFromInitialization, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExcludeFromInitialization, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ExcludeFromInitialization, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExcludeFromInitialization, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ExcludeFromInitialization, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExcludeFromInitialization, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ExcludeFromInitialization, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.ExcludeFromInitialization, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExcludeFromInitialization, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ExcludeFromInitialization, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ExcludeFromInitialization, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExcludeFromInitialization, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExcludeFromInitialization, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExcludeFromInitialization, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExcludeFromInitialization, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExcludeFromInitialization, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExcludeFromInitialization, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExcludeFromInitialization, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExcludeFromInitialization, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ExcludeFromInitialization, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ExcludeFromInitialization, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ExcludeFromInitialization, "GridColumns", true)]
	[MethodDef("Start", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.ExcludeFromInitialization, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.ExcludeFromInitialization, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.ExcludeFromInitialization, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.ExcludeFromInitialization, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.EventWithoutParameters, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ExcludeFromInitialization, "ModalEventProgramName", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the full Start event body as one string, with one generated statement per line.
		// The implementer attribute carries the same "Start" key as the MethodDef entry declared
		// on the class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The choice comes from the designer part's root node, not from this instance, and it
			// sets the layout of the whole event.
			bool usesStructuredStartEvent = UsesStructuredStartEvent(DesignerPart.RootNode as WebFormNode);
			StringBuilder sb = new StringBuilder();
			// Event code written in the layout is appended before any generated initialization, in
			// both layouts.
			AppendEventCodeFromLayout(sb, "Start");
			if (usesStructuredStartEvent)
			{
				// Opens the security section; the matching AppendEndObjectSecurityCode call comes
				// later, so the wizard, grid, confirm, line-separator, pop-over and activity-log
				// code between them is appended inside it.
				AppendStartObjectSecurityCode(sb);
				// The exemption test reads the security object and web panel references from the
				// designer model. Exempt objects get extra code right after the security start
				// code.
				if (IsSecurityExemptObject(DesignerPart.KBObject, SecurityObjectReferenceProperty.GetValue((IPropertyBag)DesignerPart.Model), SecurityWebPanelReferenceProperty.GetValue((IPropertyBag)DesignerPart.Model)))
				{
					AppendSecurityExemptObjectCode(sb, DesignerPart.KBObject);
				}
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard data load is appended only when the form is inside a wizard, and
				// always before the OpenPage call, so it comes earlier in the generated event.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// Emits a call to the page-opening routine under its resolved name. If
				// GetMethodName("OpenPage") returns X, the line is "Do X".
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();
				// The conditional confirm dialog is emitted as hidden at start, and only when the
				// form has one.
				if (HasConditionalConfirm())
				{
					sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// Activity logging is configured from five node properties and appended before the
				// security section closes.
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogObjectName, sb);
				AppendEndObjectSecurityCode(sb);
				// Grid settings and, when needed, modal window initialization are appended after
				// the security section closes, so they fall outside it.
				AppendGridSettingsInitializationCode(sb);
				// Modal window setup is emitted only when some control of this kind offers an
				// add-item action. The setup gets the names of both the window control and its web
				// component control.
				if (ContainsSELDAZOControlWithAddItem())
				{
					AppendModalWindowInitializationCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				}
			}
			else
			{
				// In this layout the confirm, grid, attribute, multiple-selection and variable
				// initialization is appended ahead of the request check, so it runs for every
				// request method.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens a generated If on the request method. Everything up to the EndIf appended
				// below runs only for GET requests.
				sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				// Each grid appends its own start code inside the GET block, in the order
				// SelectGrids returns them.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendStartEventCode(sb);
				}
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogObjectName, sb);
				AppendEndObjectSecurityCode(sb);
				// Closes the GET-only block opened above; the StartPage call after it runs for
				// every request.
				sb.AppendLine("EndIf");
				sb.AppendLine("Do " + GetMethodName("StartPage"));
			}
			// Dynamic layout code for "Start" is appended last in both layouts.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}
		// For each grid, emits a back-color style assignment. Grids with settings also get a line
		// hiding their settings panel and, when a caption suffix is configured and the grid shows
		// its label, a caption assignment. Nothing is emitted unless the form generator is HTML.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(System.Text.StringBuilder sb)
		{
			// Designer-wide settings are read once and shared by every grid in the loop.
			WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode grid in SelectGrids())
			{
				// This test does not depend on the grid, so with any generator other than HTML the
				// loop emits nothing for any grid.
				if (WebFormGenerator != WebFormGenerators_Enum.HTML)
				{
					continue;
				}
				// A blank line separates each grid's block in the generated text.
				sb.AppendLine();
				// The style value is the literal 3, written after the grid's resolved control
				// name.
				sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));
				// Grids without settings stop after the style line, so the settings table and
				// label are never referenced for them.
				if (!grid.HasGridSettings)
				{
					continue;
				}
				sb.AppendLine(grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
				// An empty or null suffix skips the caption line, but the panel has already been
				// hidden above. The prefix is not checked, so an empty prefix yields an empty
				// quoted string.
				if (string.IsNullOrEmpty(webPanelDesignerSettings.GridSettingsCaptionSuffix))
				{
					continue;
				}
				if (!grid.ShowGridSettingsLabel)
				{
					continue;
				}
				// Builds a concatenation in the generated code. With prefix "Grid" and suffix
				// "settings" this gives Label.Caption = "Grid" + !" settings", with a space before
				// the suffix inside the !"..." literal.
				sb.AppendLine(grid.GetControlName("GridSettingsLabel") + ".Caption = \"" + webPanelDesignerSettings.GridSettingsCaptionPrefix + "\" + !\" " + webPanelDesignerSettings.GridSettingsCaptionSuffix + "\"");
			}
		}
		// Passes this node and false to the shared pop-over generator. The caller in the
		// structured layout invokes it only when HasPopOverControls is true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(System.Text.StringBuilder sb)
		{
			GeneratePopOverControlsCode(sb, this, false);
		}
		// Visits every element matched by the "//Attributes" path and lets each one append its own
		// section initialization, in selection order. The cast through object throws
		// InvalidCastException if a matched node is not an AttributesNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(System.Text.StringBuilder sb)
		{
			foreach (BaseDesignerNode node in base.SelectElements("//Attributes"))
			{
				((AttributesNode)(object)node).AppendSectionsInitializationCode(sb);
			}
		}
	}
}
