/*
 * Validates the panel a node names as its wizard main panel, decides whether the older multirow
 * logic is generated, and writes the authorization wrapper placed around a panel's start code.
 * ValidateWizardReferences follows the WizardMainPanel reference to that panel's designer node and
 * reports errors or warnings into the given output. AppendStartObjectSecurityCode and
 * AppendEndObjectSecurityCode are meant to be called as a pair around the code they guard: the
 * start writes an If, the not-authorized branch and an Else, and the end writes the matching
 * EndIf. Both write something only when HasSecurity is true, so the If and EndIf either both
 * appear or neither does.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Expressions;
using Artech.Architecture.Language.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core.Helpers;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.IntegrationPoints;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDPs;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, VariableDef and MethodDef attributes on this class each pair a key with a
    // type or visibility, a name and a trailing flag. A few names, such as
    // SELDAZOFilterValuesSDT_{InternalName}, contain the {InternalName} text in the name itself.
    // The bare VariableDef entries, such as OutFile and Session, pass only the key and use the
    // attribute's other constructor.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false,CaptionProperties="Title")]
    [ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Instance, "TrnContext", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Instance, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local,"LineSeparatorControlsList",true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Instance, "LineSeparatorControlsListItem", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Instance, "Message", false)]
    [ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.ExtendedExpression, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.ExtendedExpression, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Class, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Class, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Class, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Class, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Instruction, MethodVisibilityType_Enum.Class, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.PopOverContext, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Instance, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Instance, "ConfirmationRequired", true)]

    [MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Instance, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Instance, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Instance, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Instance, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Instance, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Instance, "GridColumn", true)]


    [MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Class, "Start", false)]
    [MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instruction, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Class, "Refresh", false)]

    [MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExtendedExpression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ExtendedExpression, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Instance, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Instance, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Instance, "ModalEventProgramName", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Instance, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Instance, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Instance, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Instance, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Instance, "AttributeName", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Instance, "SavedGridView", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Instance, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Instance, "FoundColumn", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Instance, "WizardItemInCollection", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Instance, "GridColumns", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Instance, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Instance, "WizardStepCompleted", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Instance, "WizardItemIndex", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Instance, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Instance, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Instance, "WizardData", true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Instance, "HttpRequest", false)]

    [VariableDef("Window", VariableVisibilityType_Enum.Instance, "Window", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Instance, "TrnContextAtt", false)]

    [VariableDef("OutFile")]
    [VariableDef("Session")]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Instance, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Instance, "ServerNowVariable", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
        , IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty
        , ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns false only when the main panel cannot be resolved or its wizard definition
        // cannot be found, and adds Error entries in those cases. When the current panel is
        // missing from the wizard's related panels, it adds Warning entries but still returns
        // true. When the main panel's designer node is not a WebFormNode, it returns true with no
        // further checks. For example, if WizardMainPanel points to a panel whose node is a
        // WebFormNode with a null Wizard, two errors are added and the result is false.
        private bool ValidateWizardReferences(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            KBObject currentPanel = Part.KBObject;
            // The result of GetObject is cast with as, so a main panel that is not a WebPanel
            // gives null, which is reported as an error.
            WebPanel wizardMainPanel = WizardMainPanel.GetObject(Part.Model) as WebPanel;
            // Computed before the null check because every message below, including the first
            // error, names the current panel.
            string currentPanelName = currentPanel.QualifiedName.ToString();
            // At this point wizardMainPanel has no name to use, so the error text is built from
            // WizardMainPanel.ToString() instead.
            if (wizardMainPanel == null)
            {
                output.Add(new OutputError(String.Format(Messages.InvalidWizardMainPanel, WizardMainPanel.ToString(), "WizardMainPanel", currentPanelName), Jalnora.Common.Diagnostics.MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                return false;
            }
            // Later messages name the resolved main panel by its qualified name rather than by the
            // raw reference.
            string wizardMainPanelName = wizardMainPanel.QualifiedName.ToString();

            // A panel with no FormDesignerPart, or one whose Instance is null, has no designer
            // tree to read a wizard from. That case produces two errors, one attached to the
            // WizardMainPanel property and one with no position.
            FormDesignerPart formDesignerPart = wizardMainPanel.Parts.Get<FormDesignerPart>();
            if (formDesignerPart == null || formDesignerPart.Instance == null)
            {
                output.Add(new OutputError(String.Format(Messages.CannotDetectWizardDefinition, currentPanelName, wizardMainPanelName), Jalnora.Common.Diagnostics.MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format(Messages.InvalidWizardMainPanel, wizardMainPanelName, "WizardMainPanel", currentPanelName), Jalnora.Common.Diagnostics.MessageLevel.Error));
                return false;
            }

            // If the main panel's root node is some other designer node type, the reference is
            // accepted as it is.
            if (!(formDesignerPart.Node is WebFormNode))
                return true;

            WebFormNode wizardNode = formDesignerPart.Node as WebFormNode;
            // The referenced panel must itself define a wizard; a WebFormNode without one cannot
            // be the main panel.
            if (wizardNode.Wizard == null)
            {
                output.Add(new OutputError(String.Format(Messages.WizardPanelShouldBeChildOf, currentPanelName, wizardMainPanelName), Jalnora.Common.Diagnostics.MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format(Messages.InvalidWizardMainPanel, wizardMainPanelName, "WizardMainPanel", currentPanelName), Jalnora.Common.Diagnostics.MessageLevel.Error));
                return false;
            }

            // The explicit cast assumes that Wizard holds a WizardMainNode; any other type would
            // throw InvalidCastException here. The current panel is looked up in that wizard's
            // related panels as a WebPanel.
            if (!((WizardMainNode)wizardNode.Wizard).GetWizardRelatedPanels().Contains(currentPanel as WebPanel))
            {
                // Same two messages as the missing-wizard case, but at Warning level and without
                // returning, so validation still succeeds.
                output.Add(new OutputError(String.Format(Messages.WizardPanelShouldBeChildOf, currentPanelName, wizardMainPanelName), Jalnora.Common.Diagnostics.MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format(Messages.InvalidWizardMainPanel, wizardMainPanelName, "WizardMainPanel", currentPanelName), Jalnora.Common.Diagnostics.MessageLevel.Warning));
            }

            // Reached when the wizard exists, whether or not the membership warning was added.
            return true;
        }

        // True when the deprecated logic is requested explicitly or when HasSmoothUX reports
        // false. For example, UseDeprecatedMultirowLogic false with HasSmoothUX true gives false,
        // and either one flipped gives true.
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return UseDeprecatedMultirowLogic || !HasSmoothUX();
        }

        // Any one non-empty name is enough. For example, an empty ActivityName and EntityName with
        // TransactionName "Customer" still count as secured, and the other two are then passed as
        // empty strings in the generated calls.
        protected bool HasSecurity()
        {
            return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
        }

        // Writes only the opening half of the guard; the code appended after this call lands in
        // the Else branch, and AppendEndObjectSecurityCode must close it.
        protected void AppendStartObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                // Holds the same authorization check as the If line, but written through
                // Constants.IsAuthorizedActivityProcedure, so that the activity log helper can
                // embed it.
                string isAuthorizedCondition;

                // The three names are wrapped in quotes with a leading ! inside the generated
                // text, and the standard activity type is written as a member of
                // SELDAZOStandardActivityType. The argument order is entity, transaction, activity
                // type, activity name, then &PgmName.
                sb.Append("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
                // Built but not appended here; it is passed only to the activity log helper on the
                // next line.
                isAuthorizedCondition = Constants.IsAuthorizedActivityProcedure + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
                // The helper receives sb, so whatever it writes falls between the If line and the
                // SELDAZONotAuthorized call, inside the not-authorized branch.
                CodeGenerationHelper.AppendActivityLogPlainItems(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, VariableName, isAuthorizedCondition, sb);

                // The not-authorized branch calls SELDAZONotAuthorized with the same five
                // arguments as the check, and the Else that follows opens the branch the caller
                // fills with the authorized start code.
                sb.Append("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
                sb.Append("Else");
            }
        }

        // Repeats the HasSecurity test instead of keeping a flag, so the EndIf matches the If only
        // while ActivityName, TransactionName and EntityName stay unchanged between the two calls.
        protected void AppendEndObjectSecurityCode(StringBuilder sb)
        {
            if (HasSecurity())
            {
                sb.Append("EndIf");
            }
        }
    }
}
