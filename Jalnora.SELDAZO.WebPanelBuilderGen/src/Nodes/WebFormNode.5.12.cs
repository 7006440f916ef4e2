/*
 * Builds the source text of a web form's Start event and returns it as one string.
 * GenerateStartEvent writes into a single StringBuilder and takes one of two paths, chosen by
 * whether the form uses the designer layout. Both paths begin with the layout's own "Start" code
 * and end with the dynamic layout standard code. The helpers below add per-grid settings lines and
 * pop-over control code. Control, method and variable names come from lookups keyed by the strings
 * declared in the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ConfirmDialog;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Wizard;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.EventArgs;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.PanelFactory;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, MethodDef and VariableDef is the key that the
	// GetControlName, GetMethodName and GetVariableName calls below pass in, such as
	// "ModalWindow", "OpenPage" and "HttpRequest", so renaming a key here breaks those lookups.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
		InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "PopOver_Section", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.ShowInMemory, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.External, MethodVisibilityType_Enum.ShowInMap, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.External, MethodVisibilityType_Enum.ShowInMap, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.ShowInMemory, "'U_WizardConfirm'", true)]	
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.ShowInMap, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("StartPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.ShowInMemory, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ShowInMap, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ShowInMap, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ShowInMap, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ShowInMap, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ShowInMap, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ShowInMap, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ShowInMap, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ShowInMap, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Internal, MethodVisibilityType_Enum.ShowInMemory, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "Start", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "LineSeparatorUserControl", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ModalEventProgramName", true)]    
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "GridColumns", true)]	
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "FoundColumn", true)]	
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "AttributeName", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.External, MethodVisibilityType_Enum.ShowInMap, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.External, MethodVisibilityType_Enum.ShowInMap, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ShowInMemoryAndInMap, "PopOverControlsItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "K2BT_ModalWindowComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.External, MethodVisibilityType_Enum.DoNotShow, "PopOver_UC.ClearComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Panel, ControlVisibilityType_Enum.ShowInMap, "K2BT_ConfirmDialog", true)]
	public partial class WebFormNode : BaseDesignerRootNode,  IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator,IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,
		IForm
	{
		#region Methods

		// Takes the "Start" key, which the attributes also declare as an external method;
		// NoInlining keeps the JIT from folding this method into its callers.
		[BaseDesignerNodeMethodImplementer("Start"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateStartEvent()
		{
			StringBuilder sb;
			// The root node is cast with "as", so a root that is not a WebFormNode reaches
			// UsesDesignerLayout as null rather than throwing here.
			bool usesDesignerLayout = LayoutHelper.UsesDesignerLayout(Part.RootNode as WebFormNode);

			sb = new StringBuilder();			
			// Layout-supplied Start code is written first on both paths, so everything generated
			// below follows it in the event.
			AppendEventCodeFromLayout(sb, "Start");

			if (usesDesignerLayout)
			{
				// Opens the security section that is closed by AppendEndObjectSecurityCode after
				// the activity log; grid settings and modal window code written after that point
				// lie outside it.
				AppendStartObjectSecurityCode(sb);
				// Object start code is appended only when the helper finds some for this object's
				// current theme and master page values.
				if (StartEventHelper.HasObjectStartCode(Part.KBObject,
														WebPanelDesignerProperties.Theme.GetValue(Part.KBObject),
														WebPanelDesignerProperties.MasterPage.GetValue(Part.KBObject)))
				{
					StartEventHelper.AppendObjectStartCode(sb, Part.KBObject);
				}

				AppendInitializeGridRowsPerPageCode(sb);

				AppendWizardMainStartCode(sb);

				AppendWizardStepStartCode(sb);

				// Main and step wizard code are appended unconditionally, but loading the wizard
				// data structure is guarded by IsInsideWizard here.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}

				// Emits a Do call to the method keyed "OpenPage", placed before grid
				// initialization and standalone action code so those lines run after the page is
				// opened.
				sb.AppendLine("Do " + this.GetMethodName("OpenPage"));

				// Grid initialization runs after OpenPage in this path; a blank line then
				// separates it from the confirm-dialog lines.
				AppendStartEventGridInitializationCode(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();

				if (HasConditionalConfirm())
				{
					// The conditional confirm dialog starts hidden, and this line is written only
					// when the form has a conditional confirm.
					sb.AppendLine(this.GetControlName("ConditionalConfirmDialog") + ".Visible=False");
				}

				AppendLineSeparatorUserControlStartCode(sb);
							
				AppendAttributesSectionsInitializationCode(sb);

				// Pop-over control code is emitted only when the form is a web component.
				if (IsWebComponent())
				{
					AppendPopOverControlsCode(sb);
				}

				// Actividad: Al ingresar
				AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);

				// Closes the security section opened above; the order of start, body and end must
				// be kept for the emitted code to nest correctly.
				AppendEndObjectSecurityCode(sb);

				AppendGridSettingsInitializationCode(sb);

				// Modal window start code is added only when some control offers add-item, passing
				// the generated names of the ModalWindow and ModalWebComponent controls.
				if (ContainsK2BControlWithAddItem())
				{
					CreateModalWindowsStart(sb, this.GetControlName("ModalWindow"), this.GetControlName("ModalWebComponent"));
				}
			}
			else
			{
				// In the non-designer path, the initialization steps down to the standalone action
				// code run for every request, before the GET check that follows.
				InitializeConditionalConfirm(sb);

				CodeGridsInitialization(sb);

				CodeAttributesInitialization(sb);

                AppendMultipleSelectionInitializationCode(sb);

				CodeVariablesInitialization(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);

				// Opens an emitted If that must stay paired with the EndIf written below;
				// security, OpenPage, per-grid start code and the activity log sit inside it and
				// so run only for GET requests.
				sb.AppendLine("If &" + this.GetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine("Do " + this.GetMethodName("OpenPage"));

	            // Walks the grids by hand with an explicit enumerator; the finally block disposes
	            // it even if a grid's AppendStartEventCode throws, matching what foreach would do.
	            IEnumerator<BaseGridNode> grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						grids.Current.AppendStartEventCode(sb);
					}
				}
				finally
				{
					if (grids != null) grids.Dispose();
				}

				// The same activity log call as in the designer path, here placed inside the
				// GET-only block.
				AppendActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);

				AppendEndObjectSecurityCode(sb);
				// Closes the GET-only block opened above.
				sb.AppendLine("EndIf");

				// The StartPage call is written after EndIf, so it runs whatever the request
				// method.
				sb.AppendLine("Do " + this.GetMethodName("StartPage"));
			}

			// Dynamic layout code is appended last on both paths, after the security and
			// initialization code.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}

		// For each grid, this method writes a back color style line when this node's
		// WebFormGenerator is Default. It then hides the settings outer table for grids that have
		// settings, and writes a settings caption only when the suffix is non-empty and the grid
		// shows its caption. Because the generator test reads this node rather than the grid,
		// either every grid is skipped or none is.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings webPanelSettings = null;
			
			// Part is cast directly, so a Part that is not a FormDesignerPart throws
			// InvalidCastException here before any grid is visited.
			webPanelSettings = ((FormDesignerPart)Part)
						      .GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

			// Same explicit enumerator and dispose-in-finally pattern as in GenerateStartEvent.
			IEnumerator<BaseGridNode> grids = SelectGrids().GetEnumerator();
			try
			{
				while (grids.MoveNext())
				{
					BaseGridNode grid = grids.Current;
					// Tests a property of this form, not of the grid, so the result is identical
					// on every pass of the loop.
					if (WebFormGenerator != WebFormGenerators_Enum.Default)
					{
						continue;
					}

					sb.AppendLine();
					// Writes the grid's generated control name followed by ".BackColorStyle = 3";
					// the number is emitted as written.
					sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.GetControlName("Grid"), 3));

					// Grids without settings get only the back color line and move on.
					if (!grid.HasGridSettings)
					{
						continue;
					}

					sb.AppendLine(grid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");

					// Only the suffix is checked for emptiness; the caption itself is emitted
					// as-is, even when empty.
					if (string.IsNullOrEmpty(webPanelSettings.GridSettingsCaptionSuffix) || !grid.ShowGridSettingsCaption)
					{
						continue;
					}

					// For label control L, caption C and suffix S, this writes: L.Caption = "C" +
					// !" S". The suffix sits in a second literal, prefixed by "!" and a space, and
					// is appended to the caption.
					sb.AppendLine(string.Concat(grid.GetControlName("GridSettingsLabel"),
												".Caption = \"",
												webPanelSettings.GridSettingsCaption,
												"\" + !\" ",
												webPanelSettings.GridSettingsCaptionSuffix,
												"\""));
				}
			}
			finally
			{
				if (grids != null) grids.Dispose();
			}
		}
		#region PopOvers

		// Used only from the designer-layout path of GenerateStartEvent, and only for web
		// components. It delegates to GeneratePopOverControlsCode with this node and false as the
		// flag argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendPopOverControlsCode(StringBuilder sb)
		{
			GeneratePopOverControlsCode(sb, this, false);
		}
		#endregion

		#endregion
	}
}
