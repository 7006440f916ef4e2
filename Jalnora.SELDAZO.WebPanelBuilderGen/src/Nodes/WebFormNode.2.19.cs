/*
 * Declares, for the WebForm designer node, the variables, controls and methods that generated web
 * forms can use, and checks the node before generation. The attribute lists group these by
 * feature: wizard, grid state, activity log, multiple filters, modal windows, pop-overs, line
 * separators and contextual help. InternalValidateData first adds warnings about the layout object
 * and multirow logic, and these never stop it. It then applies the wizard rules: at most one
 * wizard node, a callback whenever a wizard main panel exists, valid wizard references, and no
 * parm rule parameters other than slot parameters inside a wizard. Every check writes to the same
 * OutputMessages, and the first error returns false, so later checks are skipped.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Injection;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Integration.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
using Artech.K2BLiteFlow.Common.Attributes;
using Artech.K2BLiteFlow.WebPanelBuilder.Nodes;
using Artech.Udm.Entity;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.UI;
using Artech.Buildtools.Common;
using LanviRa.Utils;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Small;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using LanviRa.Resources;
using Artech.IS.BPBase.Common.Integration;
using Artech.IS.BPBase.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.ScriptSplit;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.OpenComponent;
using Jalnora.SELDAZO.Common.Helpers.WebComponents;
using LanviRa.Utils.UI.Custom;
using LanviRa.Utils.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.ScriptAutomation;
using SELDAZO.Packages.K2BCommonProperties;
using SELDAZO.Packages.Integration.LayoutPatterns.Common;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Small.Integration.WebComponents;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Automation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef pairs a key with a visibility and a generated name, which usually repeats
    // the key but not always (StepCompleted becomes WizardStepCompleted). Names holding
    // {InternalName}, as in the multiple filter entries, carry a placeholder instead of a fixed
    // name. Entries such as HttpRequest, TrnContext, Message and Window set IsVariable to false.
    // Those given only a key, such as Session or OutFile, take the attribute's defaults.
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", IsVariable = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", IsVariable = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", IsVariable = true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", IsVariable = true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", IsVariable = true)]

    //Generator GridState
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", IsVariable = true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", IsVariable = true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", IsVariable = true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", IsVariable = true)]

    //Generator ActivityLog
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", IsVariable = true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", IsVariable = true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", IsVariable = true)]

    //Generator Multiple Filter Single Field
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", IsVariable = true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", IsVariable = true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", IsVariable = true)]


    //Generator logout
    [VariableDef("Session")]
    [VariableDef("Guid")]

    [VariableDef("OutFile")]

    //Generator Modal

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", IsVariable = true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", IsVariable = true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", IsVariable = true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", IsVariable = true)]

    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", IsVariable = true)]

    //PopOver
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", IsVariable = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", IsVariable = true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", IsVariable = true)]

    //SEPARATORCONTROLLIST
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", IsVariable = true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", IsVariable = true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", IsVariable = true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", IsVariable = true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", IsVariable = true)]


    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInModalDialogCalling, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.BusinessComponentCalling, MethodVisibilityType_Enum.BusinessComponentCalling, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInModalDialogCalling, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInModalDialogCalling, "'ConfirmNo'", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInModalDialogCalling, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInModalDialogCalling, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.BusinessComponentCalling, MethodVisibilityType_Enum.BusinessComponentCalling, "'U_WizardConfirm'", true)]
    [MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.BusinessComponentCalling, MethodVisibilityType_Enum.BusinessComponentCalling, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.BusinessComponentCalling, MethodVisibilityType_Enum.BusinessComponentCalling, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateInModalDialogCalling, "Start", false)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", IsVariable = true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", IsVariable = true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", IsVariable = false)]

    //LINE SEPARATOR
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", IsVariable = true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", IsVariable = true)]

    //CONTEXTUAL HELP
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", IsVariable = true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", IsVariable = true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", IsVariable = true)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", IsVariable = false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", IsVariable = false)]

    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", IsVariable = false)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", IsVariable = true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", IsVariable = false)]

    // ConfirmationMessage.prg
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", IsVariable = true)]
    //ColorPicker_v2
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", IsVariable = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", IsVariable = true)]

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
        // Returns true when generation may go on. Warnings are added without changing the result.
        // Each error is added and returns false at once. The order matters: the wizard-count error
        // is reported even when there is no wizard main panel, but the callback, reference and
        // parm rule checks run only when one exists.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The K2BFlow generator reads LayoutObject and every other generator reads
            // ResponsiveLayoutObject, so the same node can be checked against two different layout
            // references.
            KBObjectReference layout = (WebFormGenerator == WebFormGenerators_Enum.K2BFlow) ? this.LayoutObject : this.ResponsiveLayoutObject;

            // A node with no layout reference skips the layout checks entirely and raises no
            // message.
            if (layout != null)
            {
                // Resolving the reference can yield null, for example when it no longer points at
                // an object; that case is skipped without a message.
                KBObject layoutObj = this.DesignerResolver.Resolve(layout);

                if (layoutObj != null)
                {
                    // Objects whose IsLayout property is false get only a warning naming the
                    // object, so validation continues and may still return true.
                    if (!layoutObj.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        output.Add(new OutputError(string.Format(Messages.Web_reportError_LayoutObjectIsNotALayout(), layoutObj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.Web_reportHelp_FollowLink())));
                    }
                    else if (layoutObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.CSS3_Responsive_Layout)
                    {
                        // A real layout whose LanviRa_LayoutType is anything other than
                        // CSS3_Responsive_Layout is reported as a warning, and generation still
                        // goes on.
                        output.Add(new OutputError(string.Format(Messages.Web_reportError_LayoutIsNotResponsive(), layoutObj.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", Messages.Web_reportHelp_FollowLink())));
                    }
                }
            }

            // Enabling the deprecated multirow logic gives a warning, not an error, so forms that
            // still use it pass validation.
            if (UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Messages.Web_reportWarning_MultirowUsingOldLogic(), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }

            // This check comes before the WizardMainPanel test, so a form with two or more wizard
            // nodes fails even if it has no wizard main panel. With one wizard node the count is
            // 1, so it does not fail here.
            if (this.GetWizardNodesQuantity() > 1)
            {
                // This error is added without a designer position, unlike the layout warnings, so
                // it is not tied to a place in the form.
                output.Add(new OutputError(Messages.NoMoreThanOneWizardError(), MessageLevel.Error));
                return false;
            }

            // Without a wizard main panel there is nothing more to check, so the result is true
            // and any warnings added above stay in the output.
            if (this.WizardMainPanel == null)
            {
                return true;
            }

            // The callback test is made on the instance's root node cast to WebFormNode, not on
            // this node, so the rule applies to the whole form.
            if (!WizardHelper.UsesWizardCallback(this.Instance.RootNode as WebFormNode))
            {
                output.Add(new OutputError(Messages.WizardNotUsedCallback(), MessageLevel.Error));
                return false;
            }

            // ValidateWizardReferences adds its own messages; when it returns false, validation
            // ends there and the parm rule check does not run.
            if (!ValidateWizardReferences(output)) return false;

            // Only a form inside a wizard has its parm rule checked; its result becomes the result
            // of the whole validation.
            if (this.IsInsideWizard())
            {
                // For a form inside a wizard, true here means no errors were found above and the
                // parm rule passed.
                return ValidateParmRuleInsideSlot(output);
            }

            return true;
        }

        // Returns true when the web panel's rules declare no parameters beyond the pattern's slot
        // parameters. Slot parameters are removed from the rules source first, and only what
        // remains is tested.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            WebPanel currentWebpanel = this.Instance.KBObject as WebPanel;
            // The whole rules source is read as one text, so the helpers below work on text, not
            // on parsed rules.
            string parmRule = currentWebpanel.Rules.Source;

            // The stripped copy is used only for this test; the object's own rules are not changed
            // here.
            parmRule = ParmRuleHelper.RemoveSlotParameters(this.Instance.Pattern.SlotParameters, parmRule);

            // If removing the slot parameters leaves no parameters, the form fits in the wizard
            // slot and passes. For example, a parm rule whose only parameters are slot parameters
            // passes, while one with an extra parameter fails.
            if (!ParmRuleHelper.HasParameters(parmRule))
                return true;

            // The error names the object by its qualified name, so the maintainer can find which
            // web panel declares the extra parameters.
            output.Add(new OutputError(string.Format(Messages.Web_parmRule_wrongSlot(), this.Instance.KBObject.QualifiedName.ToString()), MessageLevel.Error, new UrlPosition("http://wiki.example/servlet/wiki?21515", Messages.Web_reportHelp_FollowLink())));

            // False stops InternalValidateData, which returns this value directly.
            return false;
        }
    }
}
