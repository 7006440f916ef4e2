/*
 * Generates the Start event of a web form designer node as source text in a StringBuilder. The
 * attributes on the class declare the events, controls and variables the node contributes, each
 * with the name used in the generated code. Some variable names carry an {InternalName}
 * placeholder. GenerateStartEvent sets the order of the generated text: code taken from the layout
 * comes first, then one of two initialization sequences, then the standard dynamic layout code.
 * The private helpers each append one block, and they all write into the same builder that
 * GenerateStartEvent passes in.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Text;
    using Artech.Architecture.Common.Helpers;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Helpers.Copy;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Sanity;
    using Jalnora.SELDAZO.Common.Settings.Troubleshooter.Core;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
    using Jalnora.SELDAZO.WebPanelBuilderGen.GridProperties;
    using Jalnora.SELDAZO.WebPanelBuilderGen.K2BControls;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Menu = ObjectDesigner.Commands.Menu;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.K2BServer.Government;
    using Jalnora.SELDAZO.Common.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGenerators;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LineSeparator;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PopOver;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
    using LanviRa.Resources;

    // The NodeDefinition registers this node kind as "WebForm", with an icon from the Icons
    // resource type and a caption taken from the Title property. Each MethodDef, ControlDef and
    // VariableDef gives a node-side name, a kind, a visibility and the name used in the generated
    // code. Names such as OpenPage, StartPage, HttpRequest, ModalWindow and ModalWebComponent are
    // the ones the Start event code below refers to.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [MethodDef("OpenPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]

    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]

    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

    //---------------------------------
    //Variables
    //---------------------------------

    //General
    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

    //Confirm Dialog
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    //Embedded Frame
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]

    //Grids
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]

    //Authorization
    [VariableDef("OutFile")]

    //ActivityList
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    //Context help
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

    //PopOver
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

    //WebPanel
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]

    //Line Separator
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

    //Wizard
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]

    // Multi Row
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // The attribute links this method to the "Start" MethodDef. The result is the complete
        // event body as one string, built in this order: layout code for "Start", then the branch
        // chosen by IsWebPanel, then the dynamic layout standard code.
        [BaseDesignerNodeMethodImplementer("Start")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateStartEvent()
        {
            StringBuilder sb;

            // A form that does not report itself as a web panel takes the first branch. Only a
            // form that reports itself as a web panel selects the second branch.
            bool isWebPanel = this.IsWebPanel();

            // Layout-supplied Start code is appended before anything generated here, so in the
            // emitted event it runs ahead of all the initialization below.
            sb = new StringBuilder();
            AppendEventCodeFromLayout(sb: sb, methodName: "Start");

            // Non-web-panel path. The initialization calls up to the If line run on every request,
            // the block between If and EndIf runs only for GET requests, and Do StartPage after
            // EndIf runs on every request.
            if (!isWebPanel)
            {
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // This emitted If is closed by the EndIf appended further down. Every line
                // appended between the two lands inside the GET-only block, so the security start
                // and end calls stay paired within it.
                sb.AppendLine($"If &{HttpRequest}.Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                // Because this line comes after the security start, the user OpenPage subroutine
                // is called inside the security block and before any grid start code.
                sb.AppendLine($"Do {OpenPage}");
                // Each grid returned by SelectGrids appends its own start code into the same
                // builder, in the order SelectGrids yields them.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendStartCode(sb);
                }
                // Activity log properties are emitted before the security block is closed, so they
                // fall inside both the GET check and the security section.
                ActionsUtilities.CodeActivityLogPropertiesInEvent(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, sb);
                AppendEndObjectSecurityCode(sb);
                sb.AppendLine("EndIf");
                sb.AppendLine($"Do {StartPage}");
            }
            else
            {
                // Web panel path. There is no GET check here: the security block opens first and
                // closes only after the activity log code. The grid settings and modal window code
                // come after that close, so they sit outside the security section.
                AppendStartObjectSecurityCode(sb);

                // Design system start code is added only when the helper reports the design system
                // enabled for this KB object, using the Theme and MasterPage values read from the
                // part's properties.
                if (DesignSystemHelper.IsDesignSystemEnabled(Part.KBObject, WebFormProperties.Theme.GetValue(Part.Properties), WebFormProperties.MasterPage.GetValue(Part.Properties)))
                {
                    DesignSystemHelper.AppendStartEventCode(sb, Part.KBObject);
                }

                // Rows-per-page initialization comes before the wizard code and before the Do
                // OpenPage line.
                AppendInitializeGridRowsPerPageCode(sb);

                AppendWizardMainStartCode(sb);

                AppendWizardStepStartCode(sb);

                // The wizard SDT load is emitted only when the node is inside a wizard. It follows
                // the main and step wizard start code, so it is emitted after them.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // On this path the user OpenPage subroutine runs before any grid, standalone
                // action or attribute initialization.
                sb.AppendLine($"Do {OpenPage}");

                AppendStartEventGridInitializationCode(sb);

                AppendStandaloneActionStartEventInitializationCode(sb);

                AppendGridInitializationCode(sb);

                // With a conditional confirm, the confirm dialog control is emitted as hidden when
                // the page starts.
                if (this.HasConditionalConfirm())
                {
                    sb.AppendLine($"{ConditionalConfirmDialogName}.Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sb);

                AppendAttributesSectionsInitializationCode(sb);

                // Pop over initialization is emitted only when the helper finds pop over controls
                // on this node.
                if (PopOverHelper.HasPopOverControls(this))
                {
                    AppendPopOverControlsCode(sb);
                }

                ActionsUtilities.CodeActivityLogPropertiesInEvent(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this, sb);

                AppendEndObjectSecurityCode(sb);

                AppendGridSettingsInitializationCode(sb);

                // Modal window start code, which uses the ModalWindow and ModalWebComponent
                // controls declared on the class, is added only when some K2B control with an add
                // item exists.
                if (ContainsK2BControlWithAddItem())
                {
                    ModalWindowHelper.AppendStartCode(sb, ModalWindow, ModalWebComponent);
                }
            }

            // Appended after both branches, so the standard dynamic layout code is always the last
            // part of the Start event.
            AppendDynamicLayoutStandardCode(sb: sb, methodName: "Start");

            return sb.ToString();
        }

        // Appends per-grid display settings. Output is produced only when the form's generator is
        // GenexusWeb, and the settings panel lines depend on each grid's own flags.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            WebPanelDesignerSettings webPanelDesignerSettings = null;

            // Settings are read once for all grids. The explicit cast throws InvalidCastException
            // if Part is not a FormDesignerPart.
            webPanelDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in this.SelectGrids())
            {
                // This test does not depend on the grid, so for any generator other than
                // GenexusWeb every grid is skipped and the method emits nothing.
                if (WebFormGenerator != WebFormGenerators_Enum.GenexusWeb)
                {
                    continue;
                }

                // Emits one line per grid, of the form "<Prefix of Grid>.BackColorStyle = 3". The
                // value 3 is fixed here and is not read from settings.
                sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", grid.Prefix("Grid"), 3));

                // The remaining lines apply only to grids that report HasShowSettingsPanelOnNew.
                // Other grids get only the BackColorStyle line.
                if (!grid.HasShowSettingsPanelOnNew())
                {
                    continue;
                }

                // Such grids start with their settings content table hidden.
                sb.AppendLine($"{grid.Prefix("GridSettingsContentOuterTable")}.Visible = False");

                // The caption line is written only when the unfolded caption is non-empty and the
                // grid has a settings label. The folded caption is not tested, so an empty folded
                // caption still yields a line with an empty first literal.
                if (string.IsNullOrEmpty(webPanelDesignerSettings.CaptionForUnfoldedSettingsGrid) || !grid.HasGridSettingsLabel())
                {
                    continue;
                }

                // The caption values are copied into the output as they are. For example, folded
                // "Show" and unfolded "Hide" produce: <Prefix of GridSettingsLabel>.Caption =
                // "Show" + !" Hide", with a space added before the unfolded text.
                sb.AppendLine($"{grid.Prefix("GridSettingsLabel")}.Caption = \"{webPanelDesignerSettings.CaptionForFoldedSettingsGrid}\" + !\" {webPanelDesignerSettings.CaptionForUnfoldedSettingsGrid}\"");
            }
        }

        // Called from the web panel path only when the node has pop over controls. It passes this
        // node and false to the shared pop over initialization, which appends into the same
        // builder.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendPopOverControlsCode(StringBuilder sb)
        {
            AppendPopOverControlCodeInit(sb, this, false);
        }

        // Every element matched by the "//Attributes" path appends its own section initialization,
        // in the order SelectElements returns them.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The foreach casts each selected element to AttributesNode, so an element of any
            // other type throws InvalidCastException.
            foreach (AttributesNode att in SelectElements("//Attributes"))
            {
                att.CodeSectionsInitialization(sb);
            }
        }
    }
}
