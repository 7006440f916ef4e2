/*
 * Declares, through attributes on WebFormNode, the controls, events, subroutines and variables
 * that a web form designer node contributes, and checks the node's settings before generation.
 * InternalValidateData first picks a layout object based on the form generator kind and warns
 * about it, then warns about deprecated multirow logic, then applies the wizard checks in a fixed
 * order. Warnings are added to the output and checking continues. Each error added here is
 * followed by returning false, so later checks are skipped. For a node inside a wizard,
 * ValidateParmRuleInsideSlot makes the final decision by rejecting any parm rule text.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Utils.DonetLocalization.Web;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Constants;
using LanviRa.Utils.File;
using LanviRa.Utils.Designer;
using LanviRa.Utils.Extensions;
using LanviRa.Utils.Properties;
using LanviRa.Utils.String;
using LanviRa.Utils.Build;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef entry pairs a key with a kind, a visibility and a
    // generated name, such as a quoted subroutine name or an event on a named control. Three
    // variable names contain the {InternalName} placeholder, unlike the rest, and several
    // VariableDef entries give only a key.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table,
        ControlVisibilityType_Enum.InCode, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode,
        "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.InCode, "'ConfirmNo'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.InCode, "PopOver_UC", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm {

        // NoInlining keeps the JIT from inlining this override, so it stays a separate method in
        // calls and stack traces.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output) {
            // Holds whichever layout reference applies to the current generator, because the
            // Abstract generator and the other generators read different properties.
            KBObjectReference reference;
            if (this.WebFormGenerator == WebFormGenerators_Enum.Abstract) {
                // The Abstract generator validates the responsive layout, so LayoutObject is
                // ignored in this branch.
                reference = this.ResponsiveLayoutObject;
            } else {
                reference = this.LayoutObject;
            }

            // With no layout reference set, every layout check is skipped and validation moves
            // straight to the wizard checks.
            if (reference != null) {
                // Resolves the reference against this part's model. A reference that no longer
                // resolves gives null and is skipped silently, with no message.
                KBObject layout = reference.GetKBObject(Part.Model);
                if (layout != null) {
                    // A referenced object that lacks the IsLayout flag gets the first warning, and
                    // the layout-type check below runs only for objects that do have the flag.
                    if (!layout.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout)) {
                        // The message is formatted with the layout object's name and points to
                        // this designer node, so the warning leads back to the form.
                        output.Add(new OutputError(String.Format(GetMessageString(Messages.MasterPageMustBeLayoutProperty), layout.Name), MessageLevel.Warning,
                            new FormDesignerPosition(this),
                            new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", "Kb/kb")));

                    } else {
                        // Any layout type other than PopOver produces this second warning. A
                        // PopOver layout passes with no message.
                        if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.PopOver) {
                            output.Add(new OutputError(String.Format(GetMessageString(Messages.MasterPageMultipleLayoutProperty), layout.Name), MessageLevel.Warning,
                                      new FormDesignerPosition(this),
                                      new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", "Kb/kb")));
                        }
                    }
                }
            }

            // Deprecated multirow logic only warns, so the method can still return true
            // afterwards.
            if (UseDeprecatedMultirowLogic) {
                output.Add(new OutputError(GetMessageString(Messages.DeprecatedWizard), MessageLevel.Warning,
                    new FormDesignerPosition(this),
                    new UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }

            // Two or more wizard nodes in the form is an error that ends validation at once. Zero
            // or one wizard node passes this check.
            if (GetWizardNodesQuantity() > 1) {
                output.Add(new OutputError(GetMessageString(Messages.MultipleWizardNodes), MessageLevel.Error));
                return false;
            }

            // All of the wizard checks below run only when a wizard main panel exists. Without
            // one, the method returns true after the warnings above.
            if (WizardMainPanel != null) {
                // Part.RootNode is cast with as, so a root node that is not a WebFormNode reaches
                // HasMasterPage as null.
                if (!HasMasterPage(Part.RootNode as WebFormNode)) {
                    output.Add(new OutputError(GetMessageString(Messages.WizardNeedsMasterPage), MessageLevel.Error));
                    return false;
                }
                // ValidateWizardReferences receives the same output, so it adds any messages of
                // its own. This method only passes its false result through.
                if (!ValidateWizardReferences(output)) {
                    return false;
                }
                // Only a node inside a wizard gets the parm rule check, and its result becomes the
                // method's result directly.
                if (IsInsideWizard()) {
                    return ValidateParmRuleInsideSlot(output);
                }
            }

            // Reached when no error was found, including the cases where only warnings were added.
            return true;
        }

        // Fails when the web panel's rules source or the sub input parameter of the containing
        // object is non-empty, and reports an error naming the web panel's qualified name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateParmRuleInsideSlot(OutputMessages output) {
            // Expects Part.KBObject to be that WebPanel type. The as cast gives null for any other
            // object, and reading Rules from null would throw.
            string parmRule = (Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel).Rules.Source;
            // Places the sub input parameter text of the containing node's parent object before
            // the rules source. The leading empty string makes this string concatenation, in which
            // null operands count as empty, so the result is never null.
            parmRule = ""+Services.Language.GetSubInputParameter((this.ContainingNode.Parent as IRootform).ParentObject) + parmRule;
            // Because the result cannot be null, only emptiness matters here. For example, an
            // empty sub input parameter with an empty rules source passes, while rules source text
            // such as parm(in:&X); on its own fails.
            if (!string.IsNullOrEmpty(parmRule)) {
                output.Add(new OutputError(String.Format(GetMessageString(Messages.WizardStepParmRule), Part.KBObject.QualifiedName.ToString()), MessageLevel.Error,
                    new UrlPosition("http://wiki.example/servlet/wiki?21515", "Kb/kb")));
                // The error carries only a link position, with no designer position, unlike the
                // layout warnings above.
                return false;
            }
            // Reached only when both the sub input parameter and the rules source are empty.
            return true;
        }
    }
}
