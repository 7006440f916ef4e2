/*
 * Builds the generated source text for a web form's Start event. GenerateStartEvent collects that
 * text in one StringBuilder: it starts with the layout's own Start code and then takes one of two
 * sequences. The choice depends on whether WebFormUtilities reports this form's root as the main
 * selected layout. It ends with the dynamic-layout standard code. The private helpers each append
 * one block of generated lines to the same builder, so the order of their calls is the order of
 * the lines in the output. The string keys passed to GetMethodName, GetUIControlName and
 * GetVariableName, such as "OpenPage", "StartPage", "TableConditionalConfirm" and "HttpRequest",
 * appear among the names declared in the class attributes.
 */
using System.Linq;
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeLayouts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelSettings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.FieldBgColor;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelControls;
using Jalnora.SELDAZO.ObjectDesigner.CodeParseHelpers.CodeStructure.AST.Statements;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeLayouts.Widgets;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.CodeParseHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef pairs a logical name, its first argument, with a
    // kind, a visibility and a target string. The methods below refer only to the logical names,
    // so renaming one here without changing the matching string literal in the code would break
    // the lookup. Some targets carry an {InternalName} placeholder, and some are quoted
    // expressions rather than bare identifiers.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Attribute, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Page, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Attribute, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Attribute, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Page, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Extern, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Extern, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Page, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Attribute, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Id, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Extern, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Extern, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Extern, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Id, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Id, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Extern, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Extern, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Extern, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Extern, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Extern, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Id, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Id, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Id, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Extern, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Extern, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Id, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Extern, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Extern, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Id, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Id, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Extern, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Extern, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Extern, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Extern, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Extern, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Extern, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Extern, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Extern, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Extern, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Extern, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Extern, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Extern, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Extern, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Extern, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Extern, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Extern, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Extern, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Extern, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Extern, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Extern, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Extern, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Extern, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        LayoutNodes.IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
	    Jalnora.SELDAZO.Common.IForm
    {

        /// <summary>
        /// The implementer attribute ties this method to the name "Start", which the
        /// MethodDef("Start", ...) attribute on the class also declares. The method returns the
        /// whole Start event body as a single string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The root node is cast with "as", so a root that is not a WebFormNode reaches
            // IsMainSelectedLayout as null. This flag alone chooses between the two branches
            // below.
            bool isMainSelectedLayout = WebFormUtilities.IsMainSelectedLayout(Part.RootNode as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // The layout-specific Start code runs first in both branches, ahead of any security,
            // grid or OpenPage code.
            AppendEventCodeFromLayout(sb, "Start");
            // In the main-layout branch, nothing is guarded by the HTTP method. The object
            // security start at 119 and end at 144 enclose the OpenPage call, the grid and section
            // setup, the pop-over code and the activity log.
            if (isMainSelectedLayout)
            {
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                // Wizard main code goes before wizard step code, and the wizard SDT is loaded only
                // after both, and only when IsInsideWizard holds. The SDT load therefore happens
                // before OpenPage is called.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }
                // Appended with a leading line break, like the GET branch below. The next
                // appended text follows directly on the same output.
                sb.Append("\r\nDo " + GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                CodeGeneratorUtilities.WriteDragAndDropActionsEvents(sb);
                // When a conditional confirm exists, its table is emitted as hidden at start, so
                // the confirm dialog is not shown when the page first opens.
                if (HasConditionalConfirm())
                {
                    sb.Append("\r\n" + GetUIControlName("TableConditionalConfirm") + ".Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                if (HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }
                // Both branches write the activity log immediately before the object security end
                // code, using the same five ActivityLog properties.
                WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLog, sb);
                AppendEndObjectSecurityCode(sb);
                // Grid settings code follows the security end, so it sits outside the security
                // block in the generated text.
                AppendGridSettingsInitializationCode(sb);
            }
            else
            {
                // In this branch, everything from here to 154 is emitted before the HTTP method
                // check, so that initialization runs on every request whatever its method.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Opens a generated If on the HttpRequest variable's Method. The If is closed by
                // the EndIf at 164, so the security code, OpenPage, the grid loads and the
                // activity log run only for GET. For example, on a POST, only the initialization
                // lines and the StartPage call after EndIf would run.
                sb.Append(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
                AppendStartObjectSecurityCode(sb);
                // The leading tab only indents the generated line inside the If block. It has no
                // effect on the logic.
                sb.Append(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));
                // Writes one load block per grid returned by SelectGrids, in that order. With no
                // grids, nothing is written here.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeGeneratorUtilities.WriteGridLoadCode(grid, sb);
                }
                WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLog, sb);
                AppendEndObjectSecurityCode(sb);
                sb.Append("\r\nEndIf");
                // StartPage is called after EndIf, so unlike OpenPage it runs for every request
                // method.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
            }
            // Both branches end with the dynamic-layout standard code for the same "Start" event
            // name used at 116.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        /// <summary>
        /// Emits per-grid display settings, but only when WebFormGenerator is EO. That test does
        /// not depend on the grid, so either every grid is processed or none is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = null;

            // This is a direct cast, so Part must be a FormDesignerPart or an InvalidCastException
            // is thrown. The settings are read once and shared by every grid in the loop.
            settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.EO)
                {
                    continue;
                }

                // Every grid that gets past the EO check receives this BackColorStyle line, even
                // when its settings are not hidden.
                sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", grid.GetUIControlName("Grid"), 3);

                // Grids whose settings are not hidden stop after the BackColorStyle line. For
                // example, a grid with IsGridSettingsHidden false gets one line, while a hidden
                // one gets two or three.
                if (!grid.IsGridSettingsHidden)
                {
                    continue;
                }

                sb.AppendFormat("\r\n{0}.Visible = False", grid.GetUIControlName("GridSettingsContentOuterTable"));

                // The caption is set only when the designer-wide icon code is non-empty and this
                // grid has ShowGridSettingsIcon enabled. If either is missing, the label keeps
                // whatever caption it already had.
                bool condition = (!string.IsNullOrEmpty(settings.DefaultGridSettingsIconCode) && grid.ShowGridSettingsIcon);
                if (condition)
                {
                    // The caption is built from two pieces: the title inside quotes, plus the icon
                    // code as a "!"-prefixed string with a leading space. For example, a title T
                    // and a code C produce: Caption = "T" + !" C".
                    sb.AppendFormat("\r\n{0}.Caption = \"{1}\" + !\" {2}\"", grid.GetUIControlName("GridSettingsLabel"), settings.DefaultGridSettingsIconTitle, settings.DefaultGridSettingsIconCode);
                }
            }
        }



        /// <summary>
        /// The whole job is handed to LayoutsGenerator, passing this form and false.
        /// GenerateStartEvent calls this only when HasPopOverControls is true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            LayoutsGenerator.GeneratePopOverCodeForEventMethod(sb, this, false);
        }

        /// <summary>
        /// Walks every element matched by "//Attributes" and appends its section initialization in
        /// match order. The foreach converts each element explicitly to AttributesNode, so an
        /// element of any other type would throw an InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode attributesnode in base.SelectElements("//Attributes"))
            {
                GenerateAttributesSectionInitializationCode(attributesnode, sb);
            }
        }
    }
}
