/*
 * Generates the scripting text of the web form's Start event, plus its per-grid settings lines, by
 * appending fragments to one StringBuilder. GenerateStartEvent picks one of two layouts from
 * DynamicFormHelper.ForceDynamicForm. In both layouts, code from the layout's Start event comes
 * first and the dynamic layout standard code comes last. The dynamic layout also calls
 * AppendGridSettingsInitializationCode and AppendPopOverControlsCode. Every name written into the
 * output is resolved through GetControlName, GetVariableName or GetMethodName, using keys that the
 * class attributes declare.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.LanviRa.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Actions;
using Artech.Common.Helpers.CodeParse;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Wizard;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper.AstHelperClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.ViewModels.ListViewPanels;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Predefined;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.FileUpload;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes declare the keys the generators below
    // resolve, such as "ConditionalConfirmDialog", "ModalWindow", "HttpRequest", "OpenPage" and
    // "StartPage". A key used in generated code must appear here with its matching kind.
    [NodeDefinition("WebForm",
        false,
        "LanviRa.Resources.Icons, WebPanel",
        typeof(Icons),
        CaptionProperties = "Title",
        InternalNameVisible = false)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Emits the Start event body, tied to the "Start" MethodDef above. Step order matters
        // because the result is read top to bottom as script. In the dynamic layout,
        // object-security start and end code bracket the page set-up, and the grid-settings and
        // modal-window lines come after the end code. In the other layout, only the GET-request
        // block is bracketed by security code, and the StartPage call follows the EndIf.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The root node is cast with "as", so a root that is not a WebFormNode reaches
            // ForceDynamicForm as null.
            bool forceDynamicForm = DynamicFormHelper.ForceDynamicForm(Part.RootNode as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // Layout-supplied Start code is appended before anything else in both layouts, so it
            // runs ahead of the generated initialization.
            AppendEventCodeFromLayout(sb, "Start");
            if (forceDynamicForm)
            {
                AppendStartObjectSecurityCode(sb);
                // Master page start code is added only when RequiresMasterPageCode approves the
                // object together with the two master page property values read from the part.
                if (MasterPageHelper.RequiresMasterPageCode(Part.KBObject, WebFormProperties.MasterPageObject.GetValue(Part.Properties), WebFormProperties.MasterPage.GetValue(Part.Properties)))
                    MasterPageHelper.AppendMasterPageStartCode(sb, Part.KBObject);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard data structure is loaded only inside a wizard, after the wizard main
                // and step start code has been emitted.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sb);
                // Writes a line of the form "Do <name>", where the name is what GetMethodName
                // returns for "OpenPage". The user's OpenPage subroutine therefore runs before
                // grids, standalone actions and other sections are initialized.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                sb.AppendLine();
                // When a conditional confirm exists, the dialog is hidden at start by emitting
                // "<control>.Visible=False".
                if (HasConditionalConfirm())
                    sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                // Pop-over code is generated only when PopOverHelper finds pop-over controls on
                // this node.
                if (PopOverHelper.HasPopOverControls(this))
                    AppendPopOverControlsCode(sb);
                // Activity log start code is emitted inside the security bracket, just before the
                // closing security code.
                ActivityLogHelper.AppendStartEventCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);
                AppendEndObjectSecurityCode(sb);
                AppendGridSettingsInitializationCode(sb);
                // Modal window start code is needed only when some control can add items, and it
                // takes the resolved names of the modal window and modal web component controls.
                if (ContainsK2BControlWithAddItem())
                    ModalWindowHelper.AppendModalWindowStartCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
            }
            else
            {
                // The initialization steps before the If below are emitted outside it, so they run
                // on every request.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Opens a block that runs only when the HTTP request method is GET; it is closed
                // by the EndIf emitted after the security end code.
                sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.AppendLine("Do " + GetMethodName("OpenPage"));
                // Emits one block of grid Start code per grid, in the order SelectGrids yields
                // them; no grids means nothing is emitted.
                foreach (BaseGridNode currentGrid in SelectGrids())
                {
                    AppendGridCodeInsideStart(currentGrid, sb);
                }
                ActivityLogHelper.AppendStartEventCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, Model, sb);
                AppendEndObjectSecurityCode(sb);
                sb.AppendLine("EndIf");
                // Emitted after the EndIf, so the StartPage subroutine runs on every request and
                // not only on GET.
                sb.AppendLine("Do " + GetMethodName("StartPage"));
            }
            // Both layouts end with the layout's standard Start code, which therefore follows
            // every generated line.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

        // Emits grid appearance lines for each grid, and only when the form generator is Web. For
        // each grid it writes a blank line and sets BackColorStyle to 3. For grids with settings,
        // it also hides the settings content table and may set a label caption. The check on the
        // generator does not depend on the grid, so under any other generator the loop emits
        // nothing.
        private void AppendGridSettingsInitializationCode(StringBuilder sb)
        {
            // Settings are read once, before the loop. The direct cast throws InvalidCastException
            // if Part is not a FormDesignerPart.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode currentGrid in SelectGrids())
            {
                if (WebFormGenerator != WebFormGenerators_Enum.Web)
                    continue;
                sb.AppendLine();
                sb.AppendLine(string.Format("{0}.BackColorStyle = {1}", currentGrid.GetControlName("Grid"), 3));
                // Grids without settings get only the BackColorStyle line.
                if (!currentGrid.HasGridSettings)
                    continue;
                sb.AppendLine(currentGrid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
                // An empty or null icon skips the caption line, even when the label is shown.
                if (string.IsNullOrEmpty(settings.GridSettingsIcon))
                    continue;
                if (!currentGrid.ShowGridSettingsLabel)
                    continue;
                // For example, caption "Options" and icon "icon" produce "<label>.Caption =
                // "Options" + !" icon"". The icon text is written with a leading space inside a
                // second quoted literal.
                sb.AppendLine(currentGrid.GetControlName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsCaption + "\" + !\" " + settings.GridSettingsIcon + "\"");
            }
        }

        // Delegates to PopOverHelper with this node and false as the third argument. It is reached
        // only from the dynamic Start layout, after HasPopOverControls has returned true.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            PopOverHelper.GeneratePopOverControlsCode(sb, this, false);
        }
    }
}
