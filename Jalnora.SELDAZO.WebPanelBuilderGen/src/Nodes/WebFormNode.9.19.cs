/*
 * Generates the text of a web panel's Start event, plus part of its grid and attribute-section
 * setup, for the WebFormNode designer node. GenerateStartEvent collects lines in one
 * StringBuilder. It opens with layout-defined Start code, closes with the dynamic-layout standard
 * code, and in between picks one of two sequences depending on whether the layout is a wizard. The
 * three private helpers write into the builder GenerateStartEvent passes them, so the order of
 * calls is the order of lines in the generated event. The class attributes declare the named
 * controls, methods and variables the node works with.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Versioning;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Forms;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Common.Util;
using Jalnora.Core.UI.Framework.Forms;
using Jalnora.Genexus.Common.Enums;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Components;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.MultipleTabs;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.SELDAZOErrorHandling;
using Jalnora.SELDAZO.Common.MainSections;
using Jalnora.SELDAZO.Common.PropertyDescriptors;
using Jalnora.SELDAZO.Common.ScriptModel;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Templates;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CodeEngine;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.RepositoryReader;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Session;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Log;
using Jalnora.Udm.Framework.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a key with a kind or visibility rule and a
	// target name. Some VariableDef targets hold an {InternalName} placeholder, as in
	// SELDAZOFilterValuesSDT_{InternalName}, and a few VariableDefs give only the key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenHasMethod, "Start", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	
	[VariableDef("Window", VariableVisibilityType_Enum.WhenParametersDefined, "Window")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.WhenHasMethod, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.WhenParametersDefined, "Message")]
	[VariableDef("GridState", VariableVisibilityType_Enum.WhenHasMethod, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.WhenParametersDefined, "TrnContext")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.WhenParametersDefined, "GridStateKey", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WhenParametersDefined, "TrnContextAtt")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WhenParametersDefined, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WhenParametersDefined, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WhenParametersDefined, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.WhenHasMethod, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.WhenParametersDefined, "HttpRequest")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WhenParametersDefined, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WhenParametersDefined, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.WhenHasMethod, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WhenParametersDefined, "ConfirmMessage", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WhenParametersDefined, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.WhenHasMethod, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.WhenHasMethod, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.WhenHasMethod, "ControlsList", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WhenParametersDefined, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WhenParametersDefined, "ModalEventProgramName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WhenParametersDefined, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.WhenParametersDefined, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.WhenParametersDefined, "CurrentColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WhenParametersDefined, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WhenParametersDefined, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WhenParametersDefined, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WhenParametersDefined, "AttributeName", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WhenParametersDefined, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WhenParametersDefined, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WhenParametersDefined, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WhenParametersDefined, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WhenParametersDefined, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WhenParametersDefined, "GridColumn", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WhenParametersDefined, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.WhenHasMethod, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.WhenParametersDefined, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WhenParametersDefined, "WizardItemIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WhenParametersDefined, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WhenParametersDefined, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.WhenParametersDefined, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.WhenParametersDefined, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WhenParametersDefined, "WizardMainSDT", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, global::Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Marks this method as the implementer of the Start method declared among the class
		// attributes; every method in this file is also marked NoInlining.
		[BaseDesignerNodeMethodImplementer("Start")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			// The wizard check is read once and decides which of the two sequences below runs; the
			// layout Start code and the closing dynamic-layout code are written in either case.
			bool IsWizard = IsWizardFromLayout();
			StringBuilder sb = new StringBuilder();
			// Layout-defined Start code is written first, so everything the branches emit follows
			// it in the generated event.
			AppendEventCodeFromLayout(sb, "Start");
			if (IsWizard)
			{
				// In the wizard sequence the start security code opens the block, and its matching
				// end code is written only after the activity log code. Everything between them,
				// including the Do of OpenPage, lies inside that pair, while the grid settings and
				// modal start code are written after it.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// Wizard SDT load code is added only when this node is also inside a wizard, and
				// it always comes before the Do of OpenPage.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				sb.AppendLineKmd("Do " + OpenPage);
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// A blank line separates the initialization block from the confirm, separator and
				// attribute-section code that follows.
				sb.AppendLine();
				// The confirm dialog is emitted as hidden at start only when a conditional confirm
				// exists; the non-wizard branch hands this to InitializeConditionalConfirm
				// instead.
				if (HasConditionalConfirm())
				{
					sb.AppendLineKmd(ConditionalConfirmDialog + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// Same log call as in the non-wizard branch, fed with the node's activity log
				// class, value and items and the object-security read-only flag.
				ActivityLogEventEndInitializationHelper.AppendLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, IsReadOnlyForObjectSecurity(), sb);
				AppendEndObjectSecurityCode(sb);
				AppendGridSettingsInitializationCode(sb);
				// Modal window start code is emitted only when a dynamic combo with an add-item
				// option is present, so panels without one get no modal setup.
				if (ContainsSELDAZODynamiccomboControlWithAddItem())
				{
					ModalHelper.AppendStartEvent(sb, ModalWindow, ModalWebComponent);
				}
			}
			else
			{
				// The non-wizard sequence first writes confirm, grid, attribute,
				// multiple-selection and variable initialization with no condition. It then wraps
				// security, OpenPage, the per-grid start code and the log code in an If on the
				// HTTP request method being Get, so in the generated panel those lines run only
				// for Get requests.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				// Standalone action start code is written in both branches; here it precedes the
				// Get check, so it is not limited to Get requests.
				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLineKmd("If &" + HttpRequest + ".Method = SELDAZOHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLineKmd("Do " + OpenPage);
				// Each grid writes its own start code, in the order SelectGrids returns them.
				foreach (BaseGridNode gridNode in this.SelectGrids())
				{
					gridNode.AppendStartEventCode(sb);
				}
				ActivityLogEventEndInitializationHelper.AppendLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, IsReadOnlyForObjectSecurity(), sb);
				AppendEndObjectSecurityCode(sb);
				sb.AppendLineKmd("EndIf");
				// StartPage is called after the EndIf, so in the generated panel it runs for every
				// request method, unlike OpenPage.
				sb.AppendLineKmd("Do " + StartPage);
			}
			// Dynamic-layout standard Start code closes the event in both branches.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// Writes grid appearance code only when the node's generator is Model; for any other
		// generator the loop still visits every grid but emits nothing. Only the wizard sequence
		// of GenerateStartEvent calls this, after the end security code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// Designer settings are read once before the loop; the cast throws
			// InvalidCastException if FormDesigner is not a FormDesignerPart.
			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)this.FormDesigner).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				if (WebFormGenerator == WebFormGenerators_Enum.Model)
				{
					sb.AppendLine();
					// Each Model grid gets a blank line followed by BackColorStyle set to the
					// literal 3.
					sb.AppendLineKmd(gridNode.Grid + ".BackColorStyle = " + 3);
					// For grids with an outer table, the settings outer table is emitted as hidden
					// at start. The label caption is set only when the designer icons are
					// non-empty and the grid has settings.
					if (gridNode.HasOuterTable)
					{
						sb.AppendLineKmd(gridNode.GridSettingsContentOuterTable + ".Visible = False");
						if (!String.IsNullOrEmpty(designerSettings.Icons) && gridNode.HasGridSettings)
						{
							// With tooltip text Options and icons icon-cog, this emits the label
							// name followed by .Caption = "Options" + !" icon-cog". The tooltip
							// becomes one literal, and a space plus the icons become a second
							// literal prefixed with !.
							sb.AppendLineKmd(gridNode.GridSettingsLabel + ".Caption = \"" + designerSettings.GridSettingsTooltipText + "\" + !\" " + designerSettings.Icons + "\"");
						}
					}
				}
			}
		}

		// Forwards to the overload with this node and false; GenerateStartEvent calls it only when
		// HasPopOverControls is true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			AppendPopOverControlsCode(sb, this, false);
		}

		// Each AttributesNode matched by the //Attributes selection writes its code into the
		// shared builder, in selection order, and no matches emit nothing. The foreach casts every
		// element, so a matched element that is not an AttributesNode throws InvalidCastException.
		// Only the wizard sequence uses this; the non-wizard sequence calls
		// CodeAttributesInitialization instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode node in base.SelectElements("//Attributes"))
			{
				node.AppendCode(sb);
			}
		}
	}
}
