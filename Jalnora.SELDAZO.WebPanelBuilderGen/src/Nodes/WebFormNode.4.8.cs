/*
 * Declares, through class attributes, the controls, variables and events that a generated web form
 * needs, and adds helpers that the form's generation uses. ValidateWizardReferences checks the
 * panel set in the WizardMainPanel property and reports errors or warnings to the output.
 * ShouldGenerateDeprecatedMultirowLogic picks between the two multirow code paths. HasSecurity
 * gates two emitters that must be called as a pair around the form's generated start code.
 * AppendStartObjectSecurityCode opens an If/Else around that code, and AppendEndObjectSecurityCode
 * closes it with EndIf.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Diagnostics;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Resources;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef entry links a key used by this node to a
    // visibility and, where one is given, a generated name. Some names are plain identifiers, some
    // are quoted user event names such as 'U_StartPage', and some are control or global event
    // names. Renaming a key here means changing every lookup of that key.
    [
    NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
                   typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title"),

    // Form controls
    ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public),
    ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public),
    ControlDef("ContextHelpUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public),
    ControlDef("ModalWebComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent"),
    ControlDef("PopOverWebComponent", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "PopOver_WC"),
    ControlDef("PopOverUserControlName", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "PopOver_UC"),
    ControlDef("PopOverSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "PopOver_Section"),
    ControlDef("ModalWindow", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow"),
    ControlDef("ConditionalConfirmDialog", ControlType_Enum.HTML, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog"),

    // Form Variables
    VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList"),
    VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem"),
    VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList"),
    VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem"),
    VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls"),
    VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem"),

    VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false),
    VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false),
    VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage"),
    VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId"),
    VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired"),
    VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection"),
    VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted"),
    VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT"),
    VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex"),
    VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection"),
    VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList"),
    VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem"),
    VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable"),
    VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable"),
    VariableDef("ActivityLogProperties"),
    VariableDef("ActivityLogProperty"),
    VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false),
    VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false),
    VariableDef("Guid"),
    VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData"),

    // Dynamic Variables
    VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn"),
    VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns"),
    VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration"),
    VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn"),
    VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn"),
    VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle"),
    VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName"),

    VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault"),
    VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}"),
    VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}"),
    VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}"),
    VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex"),
    VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState"),
    VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey"),
    VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue"),
    VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView"),

    VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin"),
    VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false),

    VariableDef("Session"),
    VariableDef("OutFile"),

    // Popover generated object variables
    VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName"),
    VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues"),
    VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl"),

    // Global Events
    MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled"),
    MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed"),

    // Form Events
    MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false),
    MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false),

    // Popover Events
    MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent"),
    MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent"),

    // Modal window and confirm dialog events
    MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose"),
    MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked"),
    MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked"),
    MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'"),
    MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'"),

    // WebPanel methods
    MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'"),
    MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm"),
    MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false),
    MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false),
    MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false),
    ]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns false only for the two hard errors: the linked panel has no designer part or
        // mapping, or its designer root is a WebFormNode whose main node is not a WizardMainNode.
        // The other paths return true, sometimes after adding warnings. For example, a linked
        // wizard that does not list this panel yields two warnings and true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateWizardReferences(OutputMessages output)
        {
            WebPanel wizardMainPanel = WizardMainPanel.GetObject(Part.Model) as WebPanel;
            FormDesignerPart wizardPart = wizardMainPanel.Parts.Get<FormDesignerPart>();

            // A missing designer part and a part without a mapping are treated the same way. Both
            // cases add a pair of errors. The first error is positioned on the WizardMainPanel
            // property so the designer can point to it. The second is a general
            // invalid-property-value message with no position.
            if (wizardPart == null || wizardPart.GetMapping() == null)
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelWithoutDesigner, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()),
                    MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new OutputError(string.Format(Messages.InvalidPropertyValue, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()),
                    MessageLevel.Error));
                return false;
            }

            // A designer root of any other node type is accepted here with no further checks and
            // no messages.
            if (!(wizardPart.RootNode is WebFormNode))
                return true;

            WebFormNode wizardForm = wizardPart.RootNode as WebFormNode;
            // A WebFormNode root without a wizard main node is not a wizard main page, so linking
            // to it is an error and validation fails.
            if (!(wizardForm.MainNode is WizardMainNode))
            {
                output.Add(new OutputError(string.Format(Messages.PanelNotRelatedToWizard, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()),
                    MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new OutputError(string.Format(Messages.InvalidPropertyValue, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()),
                    MessageLevel.Error));
                return false;
            }

            // The current object is cast to WebPanel and looked up among the panels that the
            // wizard main node reports as its own. A match is the only fully clean success path
            // after the type checks.
            if (((WizardMainNode)wizardForm.MainNode).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
            {
                return true;
            }

            // Here the linked panel is a real wizard main page that does not list this panel. The
            // same pair of messages as the error case is added, but at Warning level, and the
            // method still returns true so generation can go on.
            output.Add(new OutputError(string.Format(Messages.PanelNotRelatedToWizard, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()),
                MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
            output.Add(new OutputError(string.Format(Messages.InvalidPropertyValue, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()),
                MessageLevel.Warning));

            return true;
        }

        // Picks the deprecated multirow generation when the UseDeprecatedMultirowLogic flag is set
        // or the form lacks smooth UX. For example, a flag of false with HasSmoothUX true gives
        // false, so the newer logic is used. A flag of false with HasSmoothUX false gives true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return UseDeprecatedMultirowLogic || !this.HasSmoothUX();
        }

        // Security code is emitted when at least one of ActivityName, TransactionName or
        // EntityName holds a non-whitespace value. For example, ActivityName "Edit" with the other
        // two empty gives true. All three null, empty or blank gives false, and then both security
        // emitters write nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool HasSecurity()
        {
            return !string.IsNullOrWhiteSpace(ActivityName) ||
                   !string.IsNullOrWhiteSpace(TransactionName) ||
                   !string.IsNullOrWhiteSpace(EntityName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                // The emitted condition compares the authorization call's result with False, so
                // the first branch is the unauthorized one. The three names are written as quoted
                // literals and StandardActivityType as a member of the standard activity type
                // domain. &PgmName is passed so the current program's name goes with each call.
                sb.AppendLine($"If (SELDAZOIsAuthorizedActivityName.Udp(!\"{EntityName}\",!\"{TransactionName}\", SELDAZOStandardActivityType.{StandardActivityType}, !\"{ActivityName}\" , &PgmName) = False)");

                // The same authorization call is built a second time, this time as a string
                // through the shared function-name constant. It is passed to AppendLogActivity
                // together with the activity log class, value, item lists and .NET namespace.
                string isAuthorizedLogic = $"{GenexusStrings.IsAuthorizedActivityNameFunction}( !\"{EntityName}\", !\"{TransactionName}\", SELDAZOStandardActivityType.{StandardActivityType}, !\"{ActivityName}\", &PgmName)";

                // The activity logging code lands inside the unauthorized branch, before the
                // not-authorized call. Whatever AppendLogActivity writes therefore runs only when
                // the authorization check fails.
                AppendLogActivity(ActivityLogClass, ActivityLogValue,
                     ActivityLogDefaultItems, ActivityLogItems, dotNetNamespace,
                     isAuthorizedLogic, sb);

                // The not-authorized call repeats the same entity, transaction, activity type,
                // activity name and program name arguments as the authorization check. This keeps
                // the two calls describing the same activity.
                sb.AppendLine($"SELDAZONotAuthorized.Call(!\"{EntityName}\", !\"{TransactionName}\", SELDAZOStandardActivityType.{StandardActivityType}, !\"{ActivityName}\", &PgmName)");
                // The block is left open after Else. The caller's authorized start code goes next,
                // and AppendEndObjectSecurityCode must follow it to close the If.
                sb.AppendLine("Else");
            }
        }

        // Both emitters must see the same HasSecurity result. If the three name properties change
        // between the two calls, the generated If is left without an EndIf, or an unmatched EndIf
        // is written.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            // Without security nothing is written, matching the start emitter, which then wrote no
            // If.
            if(HasSecurity())
                sb.AppendLine("EndIf");
        }
    }
}
