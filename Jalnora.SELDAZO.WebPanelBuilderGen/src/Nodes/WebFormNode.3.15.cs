/*
 * Builds the source text of the form's Start event as one string and, in the same pass, emits
 * per-grid settings and pop-over setup lines into that text. GenerateStartEvent picks one of two
 * fixed sequences depending on whether the root node is a standard form. Every helper appends to
 * the same StringBuilder, so the order of the calls is the order of the lines in the generated
 * event. AppendGridSettingsInitializationCode and AppendPopOverControlsCode are two of those
 * helpers, and they write into the builder they are handed.
 */
#region

using System;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.WebForm;
using Genexus.Common.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout.Control;
using Artech.Architecture.Common.Descriptors;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Layout.WebPanel;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Action;
using Artech.Genexus.Common.Action.Controls.Actions;
using Artech.Genexus.Common.CustomTypes.ActionCustomControl;
using Artech.Core.Properties;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Layout.WebPanel.Control;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Controls;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Utilities;
using System.Web;
using Artech.Common.Helpers.Action;
using Artech.Genexus.Common.Nodes.WebPanels;
using Artech.Genexus.Common.Layout.Actions;
using Artech.Genexus.Common.Nodes.SDTs;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.IDE.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Defaults.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Defaults.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Defaults.StyleSheets;
using Jalnora.SELDAZO.ObjectDesigner.Factories;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.GridBooleanColumn;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.GridColumn;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.GridColumnLink;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.GridControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.GridReadOnlyColumn;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.LineSeparatorControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Style.LineSeparatorControlTable;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.ContextualHelp;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Extender;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.GridStates;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.LineSeparatorControl;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.PagingBar;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.SDTSorter;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.WizardActivityLog;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebForms;
using Jalnora.SELDAZO.ObjectDesigner.Log;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.GridColumns;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.PartDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects.U_ActivityLogClass;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects.U_SetCookieValue;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects.U_WizardSaveSDT;
using Artech.Genexus.Common.LayoutWeb;
using Jalnora.SELDAZO.ObjectDesigner.DesignerPart.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls.Grid;
using Jalnora.SELDAZO.Common.CodeParseHelper;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of these attributes is the key that the code passes to Control, Variable
    // and Call, for example "ConditionalConfirmDialog", "ModalWindow", "HttpRequest", "OpenPage"
    // and "StartPage". Keep both spellings identical when editing either side. Several names embed
    // the "{InternalName}" placeholder, and the last boolean differs between definitions (for
    // example "Start" and "Refresh" pass false).
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Regular, ControlVisibilityType_Enum.PublicProperty, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Regular,
    ControlVisibilityType_Enum.PublicProperty, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Regular,
    ControlVisibilityType_Enum.PublicProperty, "PopOver_WC", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "PopOver_UC.ClearComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Regular,
    ControlVisibilityType_Enum.PublicProperty, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Regular,
    ControlVisibilityType_Enum.PublicProperty, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Regular,
        ControlVisibilityType_Enum.PublicProperty, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Regular,
        ControlVisibilityType_Enum.PublicProperty, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Regular, ControlVisibilityType_Enum.PublicProperty, "K2BT_ModalWindow", true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.Regular, ControlVisibilityType_Enum.PublicProperty,
        "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "K2BT_ModalWindow.OnClose", true)]

    [MethodDef("Refresh", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "Refresh", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]

    [MethodDef("Start", MethodType_Enum.Local, MethodVisibilityType_Enum.PublicEvent, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Session")]
    [MethodDef("ConfirmYes", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Local, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]

    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // The attribute ties this method to the "Start" key, the same key declared by the
        // MethodDef("Start", ...) attribute on the class.
        [BaseDesignerNodeMethodImplementerAttribute("Start")]
        public string GenerateStartEvent()
        {
            // The decision is taken from the part's root node rather than from this instance.
            // Because of the `as` cast, a root that is not a WebFormNode is passed in as null.
            bool isStandardForm = IsStandardForm(Part.RootNode as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // Start code taken from the layout goes in first, ahead of everything generated by
            // either branch. The dynamic layout code is added last, after the branch.
            AppendEventCodeFromLayout(sb, "Start");

            if (isStandardForm)
            {
                // The object-security start code opens the run of steps that the matching
                // AppendEndObjectSecurityCode near the end of this branch closes. Steps added
                // between them fall inside that bracket.
                AppendStartObjectSecurityCode(sb);
                // Page initialization code is written only when RequiresPageInitialization accepts
                // the KB object together with the current master page and web panel reference
                // property values read from the part.
                if (RequiresPageInitialization(Part.KBObject, MasterPageProperty.GetValue(Part.Properties), WebPanelReferenceProperty.GetValue(Part.Properties)))
                {
                    AppendPageInitializationCode(sb, Part.KBObject);
                }
                AppendInitializeGridRowsPerPageCode(sb);
                // Wizard main and wizard step start code are always emitted in this branch, in
                // that order. The wizard SDT load below is added only for a node inside a wizard,
                // so it follows both of them.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }
                // The call to the "OpenPage" method comes after the wizard setup and before grid,
                // standalone action and style initialization. Those lines therefore run after
                // OpenPage in the generated event.
                sb.AppendLine($"Do {Call("OpenPage")}");
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                AppendStyleInitializationCode(sb);

                // When the form has a conditional confirm, the confirm dialog control starts
                // hidden. The line produced looks like `<dialog control>.Visible=False`.
                if (HasConditionalConfirm())
                {
                    sb.AppendLine($"{Control("ConditionalConfirmDialog")}.Visible=False");
                }

                // Line separator and attributes section setup follow the hidden dialog. They come
                // before pop-over and activity log code.
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                // Pop-over code is emitted only when the form has pop-over controls, so forms
                // without them get no pop-over lines at all.
                if (HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }
                // Activity log wizard code receives the class, value, default items, items and
                // internal name of this node. It is the last step inside the security bracket.
                AppendActivityLogWizardStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, sb);
                AppendEndObjectSecurityCode(sb);
                // Grid settings lines are written after the security end code, so they fall
                // outside the bracket.
                AppendGridSettingsInitializationCode(sb);

                // Modal window handling is emitted only when some K2B control has an add-item
                // option. It is handed the emitted names of the modal window and modal web
                // component controls.
                if (ContainsK2BControlWithAddItem())
                {
                    sb.ModalEventBehaviorCode($"{Control("ModalWindow")}", $"{Control("ModalWebComponent")}");
                }
            }
            else
            {
                // In the non-standard form branch, confirm, grid, attribute, multiple-selection,
                // variable and standalone action initialization are written unconditionally. They
                // run on every request of the generated page.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // From this If to the EndIf below, the emitted lines run only when the request
                // method equals K2BHttpMethod.Get. Those lines are the security bracket, OpenPage,
                // grid state storage and the activity log. The If and EndIf lines must stay
                // paired.
                sb.AppendLine($"If &{Variable("HttpRequest")}.Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.AppendLine($"Do {Call("OpenPage")}");
                // One store-grid-state block is emitted per grid returned by SelectGrids, in that
                // order. With no grids, the GET block holds only security, OpenPage and activity
                // log code.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    AppendStoreGridState(grid, sb);
                }
                AppendActivityLogWizardStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, sb);
                AppendEndObjectSecurityCode(sb);
                sb.AppendLine("EndIf");
                // "StartPage" is called after the EndIf, so the generated page calls it on every
                // request, GET or not.
                sb.AppendLine($"Do {Call("StartPage")}");
            }

            // Both branches reach this point, so the dynamic layout Start code always closes the
            // event text.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        #region DefaultCodeGeneration

        // Writes per-grid settings lines only when the form's generator is Reevaluate. For any
        // other generator, or when there are no grids, nothing is appended.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // Settings are read once, before the loop, through a direct cast of Part to
            // FormDesignerPart. If Part is another type, the cast throws InvalidCastException.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                // The generator check does not depend on the grid, so with Reevaluate every grid
                // gets its own block. Each block includes another copy of the style initialization
                // code, and in the standard branch these copies come in addition to the one
                // already emitted earlier in the Start event.
                if (WebFormGenerator == WebFormGenerators_Enum.Reevaluate)
                {
                    AppendStyleInitializationCode(sb);
                    // string.Format yields a line such as `<grid control>.BackColorStyle = 3`,
                    // using the grid-specific "Grid" control name.
                    sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", Control(grid, "Grid"), 3));
                    if (grid.HideGridSettingsContent)
                    {
                        // The grid settings content outer table is hidden only for grids with
                        // HideGridSettingsContent set.
                        sb.AppendLine($"{Control(grid, "GridSettingsContentOuterTable")}.Visible = False");
                        // The label caption is set only inside the hide case, when the settings
                        // text is not empty and the grid shows its label. With caption "Settings"
                        // and text "Columns", the emitted line is `<label>.Caption = "Settings" +
                        // !" Columns"`. The space before the text is part of the emitted literal.
                        if (!string.IsNullOrEmpty(settings.GridSettingsText) && grid.ShowGridSettingsLabel)
                        {
                            sb.AppendLine($"{Control(grid, "GridSettingsLabel")}.Caption = \"{settings.GridSettingsCaption}\" + !\" {settings.GridSettingsText}\"");
                        }
                    }
                }
            }
        }

        #endregion

        // Delegates to the AppendPopOverControls extension, passing this node and false.
        // GenerateStartEvent calls it only when HasPopOverControls is true.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            sb.AppendPopOverControls(this, false);
        }


    }
}
