using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.UI;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.HtmlGenerator;
using Jalnora.SELDAZO.Common.Helpers.HTMLRender;
using Jalnora.SELDAZO.Common.Helpers.HTMLRender.Control;
using Jalnora.SELDAZO.Common.SDTDynamicService;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.AdvancedToolsExtraProperties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.GenStructures;
using Jalnora.SELDAZO.ObjectDesigner.GenStructures.html;
using Jalnora.SELDAZO.ObjectDesigner.GenStructures.html.helper;
using Jalnora.SELDAZO.ObjectDesigner.GenXPG;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.HTMLLayout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Storage;


using Jalnora.Common.Framework.Diagnostic;
using Jalnora.SELDAZO.ObjectDesigner.StaticServices;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicTableRenderer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.HTMLRenderer.Html;
using Jalnora.SELDAZO.Common.Objects.HTMLViewerUtils.Forms.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.Common.Controls.IO;

using Jalnora.SELDAZO.WebPanelBuilderGen.JQueryUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.WebSubroutine, MethodVisibilityType_Enum.PublicCodeInWebPanel, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.WebSubroutine, MethodVisibilityType_Enum.PublicCodeInWebPanel, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.WebSubroutine, MethodVisibilityType_Enum.PublicCodeInWebPanel, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.WebSubroutine, MethodVisibilityType_Enum.PublicCodeInWebPanel, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]    
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Native, "ModalEventProgramName", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Refresh", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "Refresh", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Native, "ConfirmMessage", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "PopOver_Section", true)]
    [MethodDef("Start", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEventConfirmation, MethodVisibilityType_Enum.InAttributes, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.Codeable, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Native, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Native, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Native, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Native, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Native, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Native, "SavedGridView", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Native, "HttpRequest", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Native, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Native, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Native, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Native, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Native, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Native, "ControlsListItem", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Native, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Native, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Native, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Native, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Native, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Native, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Native, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Native, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Native, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Native, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Native, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Native, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Native, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Native, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Native, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Native, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Native, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Native, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Native, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Native, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Native, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IRulesGenerator, IUseCausalNodeData, IVariablesDefinitionGenerator, IGetCommands, ISelectWebFormGenerator, IForm, INodeGetDefaultValue, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Common.Helpers.PopOver.IPopOverGenerator, IDynamicVariablesGenerator, IHTMLFormProcessor
    {
        // Builds the body of the dialog's OK handler. It hides the dialog, then dispatches on
        // &ConfirmationSubId to the action the user had asked to confirm. It returns null when no
        // action is conditional, so no empty event is emitted.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateConfirmOKEventContents()
        {
            IEnumerable<BaseDesignerNode> conditionalConfirmActions = null;
            StringBuilder sb = null;

            // The query matches conditional actions at any depth under this form, including
            // actions inside grids.
            conditionalConfirmActions = SelectElements(".//Action[@Confirm = \"Conditional\"]");

            if (conditionalConfirmActions.Any())
            {
                sb = new StringBuilder();
                // The dialog is hidden before the Do Case, so it is already closed even if the
                // chosen routine opens another page or shows messages.
                sb.AppendLine(StringHelper.Format("{0}.Visible = False", this.GetCodeReference("ConditionalConfirmDialog")));
                sb.AppendLine("Do Case");

                foreach (ActionNode conditionalAction in conditionalConfirmActions)
                {
                    // Each Case compares the id with the action's UserSub name. For an action
                    // whose UserSub is 'Delete', the emitted line is Case &ConfirmationSubId =
                    // !"'Delete'". Two actions with the same UserSub would both produce a Case,
                    // and only the first one would run.
                    sb.AppendLine(StringHelper.Format("Case &ConfirmationSubId = !\"{0}\"", conditionalAction.UserSub));
                    // A grid-row selector action runs its SetRowPosition routine instead of its
                    // UserSub. The row must be located before any row-based code can act on it.
                    if (conditionalAction.IsGridRowSelector)
                    {
                        sb.AppendLine(StringHelper.Format("Do {0}", conditionalAction.SetRowPosition));
                    }
                    else
                    {
                        // The invoke syntax is appended before the Do line, so whatever it writes
                        // runs before the action's own subroutine.
                        InvokeActionSyntaxGenerator.GetSyntax(conditionalAction, sb);
                        sb.AppendLine(StringHelper.Format("Do {0}", conditionalAction.UserSub));
                    }
                }
                sb.AppendLine("EndCase");
                return sb.ToString();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
          // Only the UCForm generator emits the 'ConfirmNo' routine; the WebPanel generator uses
          // ConfirmDialogCancel instead. Returning null here keeps the same cancel code from being
          // generated twice.
          if (WebFormGenerator != WebFormGenerators_Enum.UCForm)
                return null;
            return GenerateConfirmCancelEventContents();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
        public string GenerateConfirmDialogCancelEvent()
        {
          // Only the WebPanel generator answers the dialog's OnCancelClicked event; the UCForm
          // generator uses 'ConfirmNo' instead. The two methods share one body, so exactly one of
          // them emits code for any page.
          if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
                return null;

            return GenerateConfirmCancelEventContents();
        }
        // Builds the cancel handler shared by ConfirmNo and ConfirmDialogCancel. It returns null
        // when the page has no conditional confirmation, so no empty event is emitted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConfirmCancelEventContents()
        {
            StringBuilder sb = new StringBuilder();
            // Only conditional actions that ask for a "no" routine get a Case branch. Cancelling
            // any other action reaches no branch and only resets the dialog state.
            IEnumerable<BaseDesignerNode> conditionalConfirmActions = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");

            // The guard is on HasConditionalConfirm, not on the filtered query. If a page has
            // conditional actions but none sets GenerateConfirmNoSubroutine, cancel still clears
            // the id and hides the dialog.
            if(this.HasConditionalConfirm())
            {
                if(conditionalConfirmActions.Any())
                {
                    sb.AppendLine("Do Case");
                    foreach (ActionNode conditionalAction in conditionalConfirmActions)
                    {
                        sb.AppendLine(StringHelper.Format("Case &ConfirmationSubId = !\"{0}\"", conditionalAction.UserSub));
                        // Each branch calls the action's ConfirmNo routine. For an action whose
                        // UserSub is 'Delete', the output is Case &ConfirmationSubId = !"'Delete'"
                        // followed by Do of that action's ConfirmNo name.
                        sb.AppendLine(StringHelper.Format("Do {0}", conditionalAction.ConfirmNo));
                    }
                    sb.AppendLine("EndCase");
                }
                // The id is cleared after the Do Case and before the dialog is hidden, so a later
                // OK or cancel cannot match the action confirmed earlier. This also runs when no
                // action asks for a "no" routine.
                sb.AppendLine("&ConfirmationSubId = \"\"");
                sb.AppendLine(StringHelper.Format("{0}.Visible = False", this.GetCodeReference("ConditionalConfirmDialog")));
    
                return sb.ToString();
            }
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            // The returned text becomes the body of 'U_RefreshPage'. It holds only a GeneXus
            // comment, so the routine exists but does nothing until the user adds code.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            // This is the body of 'U_StartPage'. Its text says it runs on every page load.
            return "// This Method Will Be Invoked every Page Load";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            // This is the body of 'U_OpenPage'. Unlike 'U_StartPage', its text says it runs only
            // once, on the first load.
            return "// This Method Will Be Invoked on Page Load only once";
        }
    }
}
