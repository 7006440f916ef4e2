/*
 * Builds the text of a web panel's generated Start event by appending code fragments to one
 * StringBuilder in a fixed order, then returns it as a string. The node's class attributes declare
 * the method, control and variable keys that the fragments look up, such as "OpenPage",
 * "ModalWindow" and "HttpRequest". GenerateStartEvent takes one of two middle sections: one when
 * the node sits inside a wizard, another for a standalone panel. Around that choice sit steps that
 * run in both cases, plus optional blocks for grid settings, modal windows, conditional
 * confirmation and activity logging. The grid-settings and pop-over helpers write into the same
 * builder.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Forms;
using Jalnora.Architecture.Common.Mvp;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Utils;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.UI.Handlers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections.KBModel.Patterns;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LayoutHelpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlQueryHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.LanviRa.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Backup;
using LanviRa.Resources;
using SELDAZOPackagesEditorsUI = SELDAZO.Packages.Editors.UI;
using LanviRaUtilsUI = LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each attribute below is the key that calls such as
	// ParseMethod("OpenPage"), ControlDef("ModalWindow") and ParseVariable("HttpRequest") in this
	// class pass to get a generated name. Renaming a key here without updating those calls breaks
	// the lookup.
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "K2BT_ConfirmDialog", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.Standard, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.Standard, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ComboWeb, ControlVisibilityType_Enum.Standard, "PopOver_UC", true)]
	[MethodDef("StartPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.Standard, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Standard, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Standard, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Standard, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Standard, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Standard, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Standard, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Standard, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Standard, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Standard, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Standard, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Standard, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Standard, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Standard, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Standard, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Standard, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Standard, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Standard, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Standard, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Standard, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Standard, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Standard, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Standard, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Standard, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Standard, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.WebEvent, MethodVisibilityType_Enum.Standard, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Generated, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Standard, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Standard, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Standard, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Standard, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Standard, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Standard, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Standard, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Standard, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Standard, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Standard, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Standard, "PopOverControlsItem", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Returns the Start event source as newline-separated statements. Order matters: layout
		// code comes first, then initialization, then the wizard or standalone section, then
		// shared grid, pop-over, modal, confirm and logging code, and finally the object-security
		// close and the dynamic-layout code.
		[BaseDesignerNodeMethodImplementer("Start")]
			public string GenerateStartEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// IsLayout is read once, so the conditional-confirm step below uses the value it had
			// on entry.
			bool isLayout = KBGenerator.IsLayout;
			stringBuilder = new StringBuilder();
			// Code defined in the layout for the "Start" event is written first, ahead of anything
			// this method generates.
			AppendEventCodeFromLayout(stringBuilder, "Start");
			if (!isLayout)
			{
				// Conditional-confirm initialization is emitted only when the generator is not in
				// layout mode.
				InitializeConditionalConfirm(stringBuilder);
			}
			CodeVariablesInitialization(stringBuilder);
			CodeGridsInitialization(stringBuilder);
			CodeAttributesInitialization(stringBuilder);
			// Grid-settings lines are added only when a control on the form supports adding items.
			if (ContainsSELDAZOControlWithAddItem())
			{
				AppendGridSettingsInitializationCode(stringBuilder);
			}
			// A wizard step loads the wizard data, runs the main and step start code and the
			// line-separator setup, and then calls OpenPage. A standalone panel instead
			// initializes its action, grid rows per page, security start and attribute sections,
			// and then calls StartPage.
			if (IsInsideWizard())
			{
				AppendWizardSDTLoad(stringBuilder);
				AppendWizardMainStartCode(stringBuilder);
				AppendWizardStepStartCode(stringBuilder);
				AppendLineSeparatorUserControlStartCode(stringBuilder);
				stringBuilder.AppendLine("Do " + ParseMethod("OpenPage"));
			}
			else
			{
				AppendStandaloneActionStartEventInitializationCode(stringBuilder);
				AppendInitializeGridRowsPerPageCode(stringBuilder);
				AppendStartObjectSecurityCode(stringBuilder);
				AppendAttributesSectionsInitializationCode(stringBuilder);
				stringBuilder.AppendLine("Do " + ParseMethod("StartPage"));
			}
			// These three steps run for both wizard and standalone panels, after the OpenPage or
			// StartPage call has been written.
			AppendStartEventGridInitializationCode(stringBuilder);
			AppendMultipleSelectionInitializationCode(stringBuilder);
			AppendPopOverControlsCode(stringBuilder);
			// Emits a guarded block so that the modal close handler is attached only on GET
			// requests. With the keys resolved, the output reads: If &HttpRequest.Method =
			// SELDAZOHttpMethod.Get / <ModalWindow>.<ModalWebComponent>.OnClose +=
			// ModalWindowCloseEvent / EndIf.
			if (SpecyfiedGxTemplateExistsOnModule(this))
			{
				stringBuilder.AppendLine("If &" + ParseVariable("HttpRequest") + ".Method = SELDAZOHttpMethod.Get");
				stringBuilder.AppendLine(ControlDef("ModalWindow") + "." + ControlDef("ModalWebComponent") + ".OnClose += ModalWindowCloseEvent");
				stringBuilder.AppendLine("EndIf");
			}
			// The conditional confirm dialog starts hidden, so it appears only when later code
			// makes it visible.
			if (HasConditionalConfirm())
			{
				stringBuilder.AppendLine(ControlDef("ConditionalConfirmDialog") + ".Visible=False");
			}
			// Activity logging code is generated only when an activity log class is set. All five
			// activity-log values are passed together.
			if (ActivityLogClass != null)
			{
				CodeActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogDescriptionsList, stringBuilder);
			}
			CodeStartGridsEvent(stringBuilder);
			// In the standalone branch, security start code was emitted before StartPage. For a
			// wizard it is emitted here instead, after the grids, so the
			// AppendEndObjectSecurityCode call that follows closes it in both cases.
			if (IsInsideWizard())
			{
				AppendStartObjectSecurityCode(stringBuilder);
			}
			AppendEndObjectSecurityCode(stringBuilder);
			// Dynamic layout code for "Start" is written last, after the security block has been
			// closed.
			AppendDynamicLayoutStandardCode(stringBuilder, "Start");
			return stringBuilder.ToString();
		}

		// Writes one block of statements for each grid returned by SelectGrids, using the designer
		// settings of the form part. The settings are read once, before the loop.
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)KBNode).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// When the customization icon is turned off, the grid's settings table is hidden.
				// Control then falls through to the BackColorStyle line, so that grid still gets
				// it.
				if (!designerSettings.DisplayGridCustomizationIcon)
				{
					sb.AppendLine($"{gridNode.ParseControl("GridSettingsContentOuterTable")}.Visible = False");
				}
				else if (gridNode.IsInline())
				{
					// An inline grid gets a label caption made of the configured label caption
					// followed by the back-color message inside a second quoted literal. For
					// example, with "Settings" and "Alt", the output is <label>.Caption =
					// "Settings" + !" Alt".
					sb.AppendLine($"{gridNode.ParseControl("GridSettingsLabel")}.Caption = \"{designerSettings.GridSettingsLabelCaption}\" + !\" {designerSettings.GridBackColorMessage}\"");
				}
				else
				{
					// A grid that is neither hidden nor inline is skipped entirely unless the web
					// form generator is CSharpStandard. In that skipped case, no line at all is
					// written for the grid, not even BackColorStyle.
					if (base.WebFormGenerator != WebFormGenerators_Enum.CSharpStandard)
					{
						continue;
					}
				}
				// Reached by hidden grids, by inline grids and by other grids under
				// CSharpStandard. It writes, for example, "<Grid>.BackColorStyle = 3", where the
				// value comes from the format argument.
				sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", gridNode.ParseControl("Grid"), 3));
			}
		}
		// Pop-over variable code is delegated to the KB generator, which writes into the same
		// builder with this node as the source. The false flag is passed through unchanged.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			KBGenerator.WriteVariablesToSELDAZO(sb, this, false);
		}
	}
}
