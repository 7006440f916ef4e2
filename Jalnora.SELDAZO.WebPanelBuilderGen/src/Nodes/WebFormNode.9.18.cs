/*
 * Builds the generated source text of a web form's Start event and returns it as one string.
 * GenerateStartEvent appends to a single StringBuilder in a fixed order: layout-supplied Start
 * code first, then one of two bodies chosen by whether the root form has a start page, and finally
 * the dynamic layout code. The private helpers further down add grid settings, pop-over and
 * attribute-section lines to that same builder. Order matters, because lines appended between the
 * object security start and end calls land inside whatever block those calls emit.
 */
using Jalnora.SELDAZO.SmartDevices.LayoutPrimitives;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Attributes.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Environment;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ToolWindows.Standalone_Programs;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Structures;
using Jalnora.SELDAZO.WebPanelBuilder;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using LayoutLibrary;
using Jalnora.SELDAZO.ObjectDesigner.Falcon;
using Jalnora.SELDAZO.Falcon.ElementsModel;
using Jalnora.SELDAZO.Common.Helper;
using Jalnora.SELDAZO.SmartDevices;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using LanviRa_Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LayoutLibrary.LayoutUtils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef, ControlDef and MethodDef attributes declare the named variables, controls
    // and events this node contributes. The generators below refer to them through QN,
    // VariableName, MethodName and WebComponentName rather than by literal names. The "Start"
    // MethodDef shares its name with the implementer attribute on GenerateStartEvent.
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Session")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("OutFile")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("Guid")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]

    [MethodDef("StartPage", MethodType_Enum.HookUp, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.HookUp, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.HookUp, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Native, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.HookUp, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Native, MethodVisibilityType_Enum.Standard, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Native, MethodVisibilityType_Enum.Standard, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Native, MethodVisibilityType_Enum.Standard, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Native, MethodVisibilityType_Enum.Standard, "'ConfirmNo'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Native, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    public partial class WebFormNode : BaseDesignerRootNode, 
        IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm

    {
        // The returned text is the body of the "Start" method declared above. Each PrintLine call
        // adds one emitted line, so the order of the calls below is the order of the generated
        // statements.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The flag is read from the part's root node, not from this instance, so the branch
            // taken depends on the form as a whole.
            bool isWebFormWithStartPage = (Part.RootNode as WebFormNode).IsWebFormWithStartPage;
            StringBuilder sb = new StringBuilder();
            // Layout-supplied Start code is emitted first in both branches, ahead of any security
            // or initialization code.
            AppendEventCodeFromLayout(sb, "Start");

            // Without a start page, every line below is emitted unconditionally, so it runs on
            // each Start with no HTTP method check.
            if (!isWebFormWithStartPage)
            {
                // Opens the security section that AppendEndObjectSecurityCode closes after the
                // activity log code; anything appended in between falls inside it.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard SDT load is emitted only for a node nested in a wizard, and only
                // after both wizard start blocks.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sb);

                // The OpenPage hook is called after security and wizard setup but before grid and
                // standalone action initialization are emitted.
                PrintLine(sb, "Do " + MethodName(QN("OpenPage")));

                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                AppendShowToggleGridSettingsButtonLink(sb);

                // When a conditional confirm exists, its dialog is emitted hidden at Start, for
                // example "<dialog control>.Visible=False".
                if (HasConditionalConfirm())
                    PrintLine(sb, WebComponentName(QN("ConditionalConfirmDialog")) + ".Visible=False");

                // Line separator and attribute-section initialization come before the pop-over
                // code and the activity log code.
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                if (HasPopOverControls)
                    AppendPopOverControlsCode(sb);

                // Activity log code is the last thing inside the security section, so it follows
                // all the initialization above.
                ActivityLogHelper.AppendStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KeyValue, sb);
                AppendEndObjectSecurityCode(sb);

                // Grid settings lines are emitted after the security section has been closed.
                AppendGridSettingsInitializationCode(sb);
                // Modal window initialization is emitted only when a dynamic combo with add-item
                // support is present. It receives the emitted names of the ModalWindow and
                // ModalWebComponent controls.
                if (ContainsK2BDynamiccomboControlWithAddItem())
                {
                    AppendModalWindowInitializationCode(sb, WebComponentName(QN("ModalWindow")), WebComponentName(QN("ModalWebComponent")));
                }
            }
            else
            {
                InitializeConditionalConfirm(sb);

                CodeGridsInitialization(sb);

                CodeAttributesInitialization(sb);

                AppendMultipleSelectionInitializationCode(sb);

                CodeVariablesInitialization(sb);

                AppendStandaloneActionStartEventInitializationCode(sb);

                PrintLine(sb, "If &" + VariableName(QN("HttpRequest")) + ".Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                PrintLine(sb, "Do " + MethodName(QN("OpenPage")));

                // Each grid adds its own Start code inside the GET block, in the order SelectGrids
                // returns the grids.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendStartEventCode(sb);
                }

                ActivityLogHelper.AppendStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KeyValue, sb);
                AppendEndObjectSecurityCode(sb);
                PrintLine(sb, "EndIf");

                // StartPage is called after the EndIf, so it runs for every HTTP method.
                PrintLine(sb, "Do " + MethodName(QN("StartPage")));
            }

            // Dynamic layout code is appended last in both branches.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        // Emits per-grid lines that set the back color, hide the settings panel and set the
        // settings label caption. The WebFormGenerator test does not depend on the grid, so when
        // the generator is not Default the loop emits nothing at all.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // Settings are read once, outside the loop, and supply the text for every grid's
            // settings label.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.Default)
                    continue;

                // The toggle button link code is appended once for each grid visited, before that
                // grid's own lines.
                AppendShowToggleGridSettingsButtonLink(sb);
                // Every grid reached under the Default generator gets its back color style set to
                // Inherit, even if it has no settings support.
                PrintLine(sb, string.Format("{0}.BackColorStyle = {1}", grid.ControlName("Grid"), BaseGlobalDataBinding.BackColorStyle.Inherit));

                // Grids without settings support stop here, after the back color line.
                if (!grid.SupportsSettings())
                    continue;

                // For grids that support settings, the settings panel starts hidden.
                PrintLine(sb, grid.ControlName("GridSettingsContentOuterTable") + ".Visible = False");

                // A caption is written only when the icon text is non-empty and the grid shows its
                // label; otherwise the grid gets just the two lines above.
                if (settings.GridSettingsIconText.IsEmpty())
                    continue;
                if (!grid.ShowGridSettingsLabel)
                    continue;

                // Example: with GridSettingsText "Settings" and GridSettingsIconText "X", this
                // emits <label control>.Caption = "Settings" + !" X". Both values are inserted
                // between literal quotes exactly as they are stored.
                PrintLine(sb, grid.ControlName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsText + "\" + !\" " + settings.GridSettingsIconText + "\"");
            }

        }

        // Delegates to PopOverHelper with this node as the source of the pop-over controls. The
        // false flag is passed as its createItems argument.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            bool createItems = false;
            PopOverHelper.AppendControlsCode(sb, this, createItems);
        }

        // Finds Attributes nodes with the path "//Attributes" and lets each one append its own
        // initialization code. When none are found, nothing is emitted.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode node in SelectElements("//Attributes"))
                node.AppendInitializationCode(sb);
        }
    }
}
