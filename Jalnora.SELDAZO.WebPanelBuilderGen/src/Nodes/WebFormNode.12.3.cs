/*
 * The WebFormNode class part that turns the designer's web form into generated source text. The
 * attributes on the class declare the variables, controls and methods the node contributes to
 * generation. The private helpers each append lines to a caller-supplied StringBuilder: grid
 * settings initialization (emitted only under the Angular generator), pop-over controls,
 * per-attributes-section initialization, and event code. Event code comes from the layout object's
 * events source, followed by grid-related event code for every grid. The helpers share no state
 * beyond the builder and the node's settings, so callers decide the order in which the blocks
 * appear.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.SELDAZOResources;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Indexers.Outline;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Tree;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Columns.GridColumnPreFormatter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.DynamicGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.RowActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.GridPageSize;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.SELDAZOFilter;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declarative definitions read at generation time; each names a variable, control or method
	// and the name it takes in generated code. Some variable names embed the literal token
	// {InternalName}. C# attribute order carries no meaning here, so entries can be regrouped
	// freely.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.None, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[NodeDefinition("WebForm",false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.None, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.None, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.InnerCall, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.InnerCall, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.InnerCall, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.InnerCall, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.RoutineCall, MethodVisibilityType_Enum.GlobalCall, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
    // Modal
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.None, "ModalEventProgramName", true)]
    [VariableDef("WizardData",VariableVisibilityType_Enum.None, "WizardData", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.None, "ModalEventReturnValues", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
    // GridState
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                                IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                                ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
                                IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Private

		// Emits per-grid initialization lines only when WebFormGenerator is Angular; for any other
		// generator the loop skips every grid and nothing is appended. Example: with Angular,
		// IncludeGridSettings and ShowGridSettingsContextHelp both true, and a non-empty
		// ContextHelpIcon, a grid gets three lines: BackColorStyle = 3, the outer settings table
		// hidden, and the label caption with the icon.
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// Read once before the loop, so every grid shares the same TextToDisplay and
			// ContextHelpIcon. The cast throws InvalidCastException if DesignerPart is not a
			// FormDesignerPart, even when there are no grids.
			WebPanelDesignerSettings gridSettings = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode grid in SelectGrids())
			{
				// The test does not depend on the grid, so it has the same outcome for every
				// iteration.
				if (WebFormGenerator != WebFormGenerators_Enum.Angular)
					continue;
				// The blank line separates each grid's block from the preceding generated code.
				sb.AppendLine();
				// The value 3 is written literally into the generated assignment. The target is
				// the control name that GetObjectControlNameProperty returns for "Grid".
				sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.GetObjectControlNameProperty("Grid"), 3));
				// Grids without grid settings stop here and get only the BackColorStyle line.
				if (!grid.IncludeGridSettings)
					continue;
				// The settings content table starts hidden in the generated page whenever the grid
				// includes settings, whether or not the help icon is shown.
				sb.AppendLine(grid.GetObjectControlNameProperty("GridSettingsContentOuterTable") + ".Visible = False");
				// An empty or null icon in the shared settings suppresses the caption line for all
				// grids at once.
				if (string.IsNullOrEmpty(gridSettings.ContextHelpIcon))
					continue;
				// The grid must also opt in, so the caption needs both conditions to hold.
				if (!grid.ShowGridSettingsContextHelp)
					continue;
				// Builds a concatenation expression in the generated language, with the text and
				// icon inserted verbatim. Example: TextToDisplay "Settings" and icon "X" produce
				// the label name followed by .Caption = "Settings" + !" X", where the space before
				// the icon sits inside the second literal.
				sb.AppendLine(grid.GetObjectControlNameProperty("GridSettingsLabel") + ".Caption = \"" + gridSettings.TextToDisplay + "\" + !\" " + gridSettings.ContextHelpIcon + "\"");
			}
		}

		// Delegates to the three-argument overload, passing this node as the root and false for
		// the last argument.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			AppendPopOverControlsCode(sb, this, false);
		}

		// Selects nodes with the path "//Attributes" and appends each section's initialization in
		// the order SelectElements returns them; no match appends nothing.
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode attributesNode in SelectElements<AttributesNode>("//Attributes"))
			{
				AppendSubSectionInitializationCode(attributesNode, sb);
			}
		}

		// Appends the layout object's event whose name equals methodId, ignoring case, and then
		// always appends the grid-related code for the same methodId. That second step also runs
		// when there is no layout object, the events source is blank, or no event matches.
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			LayoutObject layoutObject = GetLayoutObject();
			if (layoutObject != null)
			{
				// Takes the full text of the layout's events part, which may hold several events;
				// it is parsed below to isolate one.
				string fullText = layoutObject.Parts.Get<EventsPart>().Source;
				// Whitespace-only source skips parsing entirely, so the parser is never called
				// with empty text.
				if (!string.IsNullOrEmpty(fullText.Trim()))
				{
					// Only the first event whose name matches is considered. If that first match
					// is not a MethodCode, the cast yields null and later matches are ignored.
					// Example: methodId "Start" matches an event named "start".
					MethodCode methodCode = CodeFragment.GetParsedEventLines(fullText).FirstOrDefault(legacyEvent => legacyEvent.GetName().EqualsIgnoreCase(methodId)) as MethodCode;
					// The matched event is appended without any surrounding condition.
					if (methodCode != null)
						AppendUnconditionalEventCodeFromLayout(sb, methodCode);
				}
			}
			// Placed outside the layout checks so grid event code is emitted even without layout
			// code.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Appends each grid's event code for methodId in SelectGrids order; a form with no grids
		// appends nothing.
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				AppendGridRelatedEventCodeFromLayout(gridNode, sb, methodId);
			}
		}

		#endregion

	}
}
