/*
 * Generates the source text of a web form's Refresh event and declares, through class attributes,
 * the variables, methods and controls the form node carries. GenerateRefreshEvent writes
 * everything into one StringBuilder. It starts with any Refresh code taken from the layout. It
 * then appends one of two statement sequences, chosen by whether the designer's root node is an
 * extended pattern object. It ends with the dynamic-layout standard code for Refresh. Each helper
 * appends to the shared builder as it is called, so the order of the calls is the order of the
 * generated statements.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.EventsSignatures;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Core;
using System.CodeDom;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers.Attribute;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes hold the node's metadata: its definition settings and one VariableDef,
    // MethodDef or ControlDef entry for each variable, method or control declared for the object.
    // The REFRESH method is declared here with ExportReference type, and GenerateRefreshEvent
    // below is bound to it. START_PAGE and REFRESH_PAGE are declared HardCoded with no visibility,
    // and the generated Refresh code calls them with Do.
    [NodeDefinition(NodeName = "WebForm",
                VisibleDesigner = false,
                Image = typeof(Icons),
                ImageName = "WebPanel",
                InternalNameVisible = false,
                CaptionProperties = WebFormDefinition.PropertyName.TITLE)]

    [VariableDef(LanviRa.KBObjectVariableNames.HTTP_REQUEST, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = false)]
    [VariableDef(LanviRa.KBObjectVariableNames.ACTIVITY_LOG_PROPERTIES)]
    [VariableDef(LanviRa.KBObjectVariableNames.ACTIVITY_LOG_PROPERTY)]

    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.START_PAGE,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.REFRESH_PAGE,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.OPEN_PAGE,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.CONFIRM_YES,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardRequired)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.CONFIRM_NO,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardRequired)]
    [MethodDef(
    CodeName = "GlobalWizardConfirm",
    Description = "GlobalEvents.SELDAZO_WizardConfirm",
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardRequired)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.USER_WIZARD_CONFIRM,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.HardCoded,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None)] //not visible
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.START,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardOptional)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.REFRESH,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardOptional)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.POPOVER_ACTIVATE_COMPONENT,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardOptional)]
    [MethodDef(
    CodeName = LanviRa.KBObjectMethodNames.POPOVER_CLEAR_COMPONENT,
    Type = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExportReference,
    Visibility = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.StandardOptional)]

    [ControlDef(
    CodeName = LanviRa.KBControlNames.PopOverSection.NAME,
    AssignGenerator = true)]
    [ControlDef(
        CodeName = LanviRa.KBControlNames.PopOverWSection_UserControl.WSECTION_USERCONTROL_NAME,
        AssignGenerator = true)]
    [ControlDef(
        CodeName = LanviRa.KBControlNames.PopOverWSection_WebComponent.WEBCOMPONENT_NAME,
        AssignGenerator = true)]

    [ControlDef(
    CodeName = LanviRa.KBControlNames.LineSeparatorUserControl.NAME,
    AssignGenerator = true)]

    [ControlDef(
    CodeName = LanviRa.KBControlNames.ContextHelpUserControl.NAME,
    AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.LINESEPARATOR_CONTEXTHELP_CONTAINER,
        AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.BUTTON_CONFIRM_YES,
        AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.BUTTON_CONFIRM_NO,
        AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.SECTION_CONDITIONAL_CONFIRM_DIALOG,
        AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.SECTION_CONDITIONAL_CONFIRM_DIALOG_INNER,
        AssignGenerator = true)]

    [ControlDef(
        CodeName = LanviRa.KBControlNames.Table.TABLE_CONDITIONAL_CONFIRM,
        AssignGenerator = true)]

    [ControlDef(CodeName = LanviRa.KBControlNames.Table.CONFIRM_HIDDEN_ACTIONS_TABLE,
        AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.CONFIRMATION_REQUIRED, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]   
    [VariableDef(LanviRa.KBObjectVariableNames.CONFIRMATION_SUBID, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.POPOVER_CONTROLS_SDT, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.POPOVER_CONTROLS_SDT_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.POPOVER_SELECTED_APP_URL, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.ACTIVITY_LIST, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true, TrimName = false)]
    [VariableDef(LanviRa.KBObjectVariableNames.ACTIVITY_LIST_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true, TrimName = false)]

    [VariableDef(LanviRa.KBObjectVariableNames.CONFIRM_MESSAGE, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]  

    [VariableDef(LanviRa.KBObjectVariableNames.LINE_SEPARATOR_CONTROLS_LIST, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.LINE_SEPARATOR_CONTROLS_LIST_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.CONTEXTUAL_HELP_CONTROLS_LIST, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.CONTEXTUAL_HELP_CONTROLS_LIST_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.MESSAGE, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = false)] // hardcoded Message variables conflict with User variables
    [VariableDef(LanviRa.KBObjectVariableNames.TRN_CONTEXT, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = false)] // hardcoded TransactionContext variables conflict with User variables
    [VariableDef(LanviRa.KBObjectVariableNames.TRN_CONTEXT_ATT, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = false)] // hardcoded TransactionContextAttribute variables conflict with User variables


    //Grid related variables
    [VariableDef(LanviRa.KBObjectVariableNames.MULTI_ROW_CURRENT_INDEX, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.IN_COLLECTION, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.GRIDSTATE, VariableSetVisibility = VariableVisibilityType_Enum.None, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.GRIDSTATE_KEY, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true, IsClear = true, IsDataModified = false)]
    [VariableDef(LanviRa.KBObjectVariableNames.GRID_STATE_FILTER_VALUE, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)] //use protected to not generate code in GENEXUS-3778, and true for clear
    [VariableDef(LanviRa.KBObjectVariableNames.SERVER_DATE_VAR, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)] //use protected to not generate code in GENEXUS-3778, and true for clear
    [VariableDef(LanviRa.KBObjectVariableNames.GRIDCOLUMN, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef("GridColumns", VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef("CurrentColumn", VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef("FoundColumn", VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.FILTER_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)] //COMBO_ACTIONS_2587
    [VariableDef(LanviRa.KBObjectVariableNames.FILTER_VALUES_SDT, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)] //COMBO_ACTIONS_2587
    [VariableDef(LanviRa.KBObjectVariableNames.FILTER_VALUES_SDT_ITEM, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)] //COMBO_ACTIONS_2587
    [VariableDef(LanviRa.KBObjectVariableNames.SERVER_NOW, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]

    [VariableDef(LanviRa.KBObjectVariableNames.SELECTED_BY_DEFAULT, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.ATTRIBUTE_NAME, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]

    //Wizard related variables
    [VariableDef(LanviRa.KBObjectVariableNames.WIZARD_ITEM_IN_COLLECTION, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.WIZARD_ITEM_INDEX, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignName = LanviRa.KBObjectVariableNames.WIZARD_ITEM_INDEX_ASSIGNED, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.WIZARD_MAINSDT_COLL, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)] //collection of main transactions
    [VariableDef(LanviRa.KBObjectVariableNames.WIZARD_DATA, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)] //step input data (subviewer transaction)
    [VariableDef(LanviRa.KBObjectVariableNames.STEP_COMPLETED, VariableSetVisibility = VariableVisibilityType_Enum.Hidden, AssignGenerator = true)]

    //Grid UDP->column title
    [VariableDef(LanviRa.KBObjectVariableNames.COLUMN_TITLE, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = true)]
    [VariableDef(LanviRa.KBObjectVariableNames.WINDOW, VariableSetVisibility = VariableVisibilityType_Enum.Protected, AssignGenerator = false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

        // The method is bound to the REFRESH method name through the implementer attribute, and
        // NoInlining keeps it from being inlined into its callers. Both branches append a Do line
        // unconditionally, so the returned text is never empty and always contains at least one
        // call to the REFRESH_PAGE event.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer(LanviRa.KBObjectMethodNames.REFRESH)]
        public String GenerateRefreshEvent()
        {
            StringBuilder refreshBuilder;
            // The branch is chosen from the designer's root node, not from this instance. The
            // as-cast yields null when the root is not a WebFormNode, and the method call then
            // throws NullReferenceException, so a WebFormNode root is required.
            bool isExtendedPattern = (Designer.RootNode as WebFormNode).IsExtendedPatternObject();
            refreshBuilder = new StringBuilder();
            // Layout-supplied Refresh code is emitted first in both branches, ahead of all
            // generated statements.
            AppendEventCodeFromLayout(refreshBuilder, LanviRa.KBObjectMethodNames.REFRESH);
            if (isExtendedPattern)
            {
                // Opens the security block for the extended pattern; the matching end code is
                // appended as the last step of this branch, so everything between the two calls
                // sits inside it.
                AppendStartObjectSecurityCode(refreshBuilder);
                // Wizard SDT loading is emitted only when a wizard main node exists. It comes
                // before the StartPage call, so the loaded data is already present when that event
                // runs.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(refreshBuilder);
                }
                // The leading CRLF starts a new line and AppendFormat adds no trailing break.
                // Whatever the next helper writes therefore continues on this line unless it
                // begins with a line break of its own.
                refreshBuilder.AppendFormat("\r\nDo {0}", GetMethodEventName(LanviRa.KBObjectMethodNames.START_PAGE));
                // The initialization steps run after StartPage and in this fixed order:
                // conditional confirm, grids, multiple selection, attributes, variables, then
                // stand-alone actions.
                InitializeConditionalConfirm(refreshBuilder);
                CodeGridsInitialization(refreshBuilder);
                AppendMultipleSelectionInitializationCode(refreshBuilder);
                CodeAttributesInitialization(refreshBuilder);
                CodeVariablesInitialization(refreshBuilder);
                CodeInitializeStandAloneActionsRefresh(refreshBuilder);
                // Each grid gets its multiple-selection, run-time selection and SDT update code,
                // followed by a blank line that separates one grid's block from the next. With no
                // grids the loop emits nothing.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(refreshBuilder, grid);
                    CodeUpdateRunTimeSelection(refreshBuilder, grid);
                    CodeUpdateSDTRoutines(refreshBuilder, grid);
                    refreshBuilder.AppendLine();
                    // HTTP GET code is gathered in a separate builder so the code can check its
                    // content before deciding whether to wrap it.
                    if (grid.HasHttpGetRefreshCode())
                    {
                        StringBuilder httpGetBuilder = new StringBuilder();
                        grid.AppendHttpGetRefreshCode(httpGetBuilder);
                        // ToString on a StringBuilder never returns null, so this check only skips
                        // empty output. That keeps an If/EndIf pair with no body out of the
                        // generated code.
                        if (!String.IsNullOrEmpty(httpGetBuilder.ToString()))
                        {
                            refreshBuilder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            // The grid's text is inserted as is, so EndIf lands on its own line
                            // only when that text ends with a line break.
                            refreshBuilder.Append(httpGetBuilder);
                            refreshBuilder.AppendLine("EndIf");
                        }
                    }
                }
                // In this branch the security check is emitted before the attributes SDT routines;
                // the non-extended branch uses the opposite order.
                CodeInitializeComboActions(refreshBuilder);
                CodeCheckAllSecurity(refreshBuilder);
                CodeUpdateAttributesSDTRoutines(refreshBuilder);
                // RefreshPage is called after all grid, combo, security and SDT code, so it runs
                // against values that have already been updated.
                refreshBuilder.AppendFormat("\r\nDo {0}", GetMethodEventName(LanviRa.KBObjectMethodNames.REFRESH_PAGE));
                // Ends the Do line, so the closing security code starts on a fresh line. The
                // non-extended branch has no such break, and there the dynamic-layout code follows
                // directly after its Do line.
                refreshBuilder.AppendLine();
                // Closes the security block opened at the start of this branch.
                AppendEndObjectSecurityCode(refreshBuilder);
            }
            else
            {
                // The non-extended branch has no StartPage call, no security wrapper and no HTTP
                // GET block. Instead, each grid contributes its own refresh code and
                // paging-control updates before the same per-grid selection and SDT updates used
                // in the extended branch.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendRefreshCode(refreshBuilder);
                    CodeUpdatePagingControls(refreshBuilder, grid);
                    CodeUpdateMultipleSelectionVariables(refreshBuilder, grid);
                    CodeUpdateRunTimeSelection(refreshBuilder, grid);
                    CodeUpdateSDTRoutines(refreshBuilder, grid);
                }
                // This branch updates the conditional-confirm variables instead of running the
                // full initialization that the extended branch emits after StartPage.
                CodeUpdateConditionalConfirmVariables(refreshBuilder);
                CodeInitializeComboActions(refreshBuilder);
                CodeUpdateAttributesSDTRoutines(refreshBuilder);
                CodeCheckAllSecurity(refreshBuilder);
                refreshBuilder.AppendFormat("\r\nDo {0}", GetMethodEventName(LanviRa.KBObjectMethodNames.REFRESH_PAGE));
            }
            // Runs for both branches and is the last code in the Refresh text, placed after the
            // REFRESH_PAGE call.
            AppendDynamicLayoutStandardCode(refreshBuilder, LanviRa.KBObjectMethodNames.REFRESH);

            // Returns the accumulated text; the builder is local, so each call produces a fresh
            // string.
            return refreshBuilder.ToString();
        }

 

    }
}
