/*
 * Builds the GeneXus source text of the Start event for a web form designer node, as one part of a
 * partial class whose attributes declare the events, variables and user controls it works with.
 * GenerateStartEvent appends fragments to a single StringBuilder in a fixed order. It opens with
 * object security code and closes it at the end of whichever branch runs. It then branches on
 * whether the form is nested inside another control: nested forms get a short sequence, while
 * top-level forms also get grid, selection, popover and page dispatch code.
 * AppendGridSettingsInitializationCode is one step of the top-level path and writes per-grid
 * styling and settings visibility.
 */
using System.Text;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Generation;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Conditions;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Action;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.Common.Model.Actions;
using Jalnora.SELDAZO.Common.Model.Patterns;
using Jalnora.SELDAZO.Common.Model.Sources;
using Jalnora.SELDAZO.Common.Nodes.Actions;
using Jalnora.SELDAZO.Common.Nodes.TypedEntities;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.UI.Designer;
using Jalnora.SELDAZO.Common.UI.Framework.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.IDEContext;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Language;
using Jalnora.SELDAZO.ObjectDesigner.Model.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Model.EventsCode;
using Jalnora.SELDAZO.ObjectDesigner.Model.LayoutItems;
using Jalnora.SELDAZO.ObjectDesigner.Model.Results;
using Jalnora.SELDAZO.ObjectDesigner.Model.Sources;
using Jalnora.SELDAZO.ObjectDesigner.Model.StandardCode;
using Jalnora.SELDAZO.ObjectDesigner.Model.Validations.Source;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.EventsCode;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.LayoutItems;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands.Constants;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UI.Generation;
using Jalnora.SELDAZO.ObjectDesigner.UI.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Messages;
using Jalnora.SELDAZO.ObjectDesigner.UI.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.LayoutItemDefaults;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Artech.UI.SoftwareFactory.Common.UI;
using Artech.Udm.Framework;
using Artech.Udm.Language;
using LanviRa.Utils.Logging;
using Artech.Common.Classes;
using Artech.Common.IDE.Services.Component;
using Jalnora.SELDAZO.Common.Helpers.ConditionEvaluator;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Variables.Background;
using SELDAZO.Packages.Editors.UI.Editors.Scene3DEditor;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Components.WP;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Components.WP.Tables;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Commands.Errors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI.Commands.Layout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// WebForm base Designer node
	/// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
        CaptionProperties = "Title",
        InternalNameVisible = false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.NoCode, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.NoCode, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NoCode, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NoCode, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NoCode, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.NoCode, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NoCode, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NoCode, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.NoCode, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator
        , IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
        , INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview
        , IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		#region Virtual Methods Implementation

		/// <summary>
		/// Generates 'Start' event code
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// One builder collects every fragment, and the order of the Append calls below is the
			// order of statements in the generated event, so moving a call moves its code in the
			// output.
			StringBuilder sb = new StringBuilder();

            // Only a wizard main form gets variable and attribute initialization, and it comes
            // before the security opening code, so those assignments sit at the very top of the
            // event.
            if (IsWizardMain)
            {
                CodeVariablesInitialization(sb);
                CodeAttributesInitialization(sb);
            }
            // Opens the object security code; both branches below call AppendEndObjectSecurityCode
            // to close it, so everything appended in between lands inside that security section.
            AppendStartObjectSecurityCode(sb);
            // Standalone action initialization is emitted for every form, nested or not, right
            // after the security opening.
            AppendStandaloneActionStartEventInitializationCode(sb);
            // IsInsideWizard() and IsWizard are checked separately; when both hold, the wizard SDT
            // load is emitted before the wizard main start code.
            if (IsInsideWizard())
                AppendWizardSDTLoad(sb);
            if (IsWizard)
                AppendWizardMainStartCode(sb);
            // Start code contributed by layout items is placed after the wizard code and before
            // the confirm, grid and page dispatch code.
            AppendEventCodeFromLayout(sb, "Start");

            // Computed once; the result chooses the branch below and is checked again before
            // multiple selection initialization.
            bool isModalOrPopover = IsControlNested(this);
            // Conditional confirm initialization is emitted before the branch, so nested and
            // top-level forms both get it.
            if (HasConditionalConfirm())
                InitializeConditionalConfirm(sb);
            // The nested branch emits only line separator code and the security closing; grids,
            // attribute sections, grid settings, popover controls and the Open/Start page dispatch
            // are not generated for it.
            if (isModalOrPopover)
            {
                AppendLineSeparatorUserControlStartCode(sb);
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // The top-level branch starts with the same line separator code, so that code sits
                // at the same point in both branches.
                AppendLineSeparatorUserControlStartCode(sb);
	            // Rows-per-page initialization is emitted before the grid initialization that
	            // follows.
	            AppendInitializeGridRowsPerPageCode(sb);
                #region Grid Initialization
                // Grid initialization is grouped with multiple selection so that both come before
                // the start event grid code.
                CodeGridsInitialization(sb);
                // In this branch isModalOrPopover is false, so multiple selection initialization
                // is emitted whenever this branch runs.
                if (!isModalOrPopover)
                    AppendMultipleSelectionInitializationCode(sb);
                #endregion
                // Start event grid initialization follows the general grid and selection setup.
                AppendStartEventGridInitializationCode(sb);

                // Dynamic layout standard code and attribute section initialization are
                // alternatives here: a form with a K2B control that has AddItem gets the former,
                // any other form gets the latter.
                if (ContainsK2BControlWithAddItem())
                {
                    AppendDynamicLayoutStandardCode(sb, "Start");
                }
                else
                {
                    AppendAttributesSectionsInitializationCode(sb);
                }

                // Grid settings code is emitted after all grid and section initialization; see
                // AppendGridSettingsInitializationCode below.
                AppendGridSettingsInitializationCode(sb);
                // Popover control code is emitted before the page dispatch, so it runs whichever
                // subroutine is chosen.
                AppendPopOverControlsCode(sb);
                // The emitted If tests the HttpRequest variable declared on the class: a GET
                // request runs the OpenPage subroutine, and any other method runs the StartPage
                // subroutine.
                sb.AppendLine("If &HttpRequest.Method = K2BHttpMethod.Get");
                // The value returned by OpenPageNode() is concatenated directly after "Do " with
                // no quoting added here, so it must already be written the way a Do statement
                // expects.
                sb.AppendLine( "Do " +OpenPageNode());
                sb.AppendLine("Else");
                // StartPageNode() is inserted the same way, in the Else part of the emitted If.
                sb.AppendLine( "Do " +StartPageNode());
                // Closes the emitted If; AppendLine ends each statement with its own newline, so
                // the event is written one statement per line.
                sb.AppendLine("EndIf");
                // For wizards the dynamic layout standard code is not emitted at this point. When
                // the form contains a K2B control with AddItem, that code was already emitted
                // above and is not emitted again here.
                if (!IsWizard && !ContainsK2BControlWithAddItem())
                    AppendDynamicLayoutStandardCode(sb, "Start");
                // This closes the object security block opened at the top of the method. The
                // nested path emits the same closing code in its own branch.
                AppendEndObjectSecurityCode(sb);

            }
			// Returns the whole accumulated event text as one string.
			return sb.ToString();
		}
		#endregion

        // Writes grid setup lines for each selected grid, and only when the form's generator is
        // Abstract.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // Settings are read once before the loop from Part cast to FormDesignerPart; a Part of
            // another type makes the cast throw InvalidCastException. Only the help tooltip and
            // subtitle are read from them.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            // Each grid gets its own block of lines; a form with no grids adds nothing.
            foreach (BaseGridNode g in SelectGrids())
            {
                // The generator check does not depend on the grid, so for any generator other than
                // Abstract every iteration is skipped and the method emits no text.
                if (this.WebFormGenerator != WebFormGenerators_Enum.Abstract)
                    continue;

                // A blank line separates each grid's block from the preceding code.
                sb.AppendLine();
                // The value 3 is written as a literal, so for a grid whose FullName("Grid") is G1
                // the line reads G1.BackColorStyle = 3.
                sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", g.FullName("Grid"), 3));
                // When grid settings are not shown Always, the settings outer table is hidden from
                // the start.
                if (g.GridSettingsShow != WebComponentShowConditionType.Always)
                {
                    sb.AppendLine(g.FullName("GridSettingsContentOuterTable") + ".Visible = False");
                    // The label caption is set only when the help tooltip is non-empty and the
                    // grid allows settings help; a null or empty tooltip leaves the caption as it
                    // is.
                    if (!string.IsNullOrEmpty(settings.GridSettingsHelpTooltip) && g.ShowGridSettingsHelp)
                    {
                        // Both setting values are placed between double quotes without escaping.
                        // For subtitle Settings and tooltip Help, the line is Label.Caption =
                        // "Settings" + !" Help", where Label is the FullName result. The space
                        // before the tooltip is inside the second literal.
                        sb.AppendLine(g.FullName("GridSettingsLabel") +
                            ".Caption = \"" + settings.GridSettingsSubTitle + "\" + !\" " + settings.GridSettingsHelpTooltip + "\"");
                    }
                }
            }
        }
    }
}
