/*
 * Checks a web form node's configuration before generation and reports warnings and errors into an
 * OutputMessages collection. InternalValidateData checks the selected layout object, the
 * deprecated multirow flag and the number of wizard nodes. Only when a wizard main panel is set
 * does it go on to check the prompt panel, the wizard references and, for a form inside a wizard,
 * the parm rule through ValidateParmRuleInsideSlot. Warnings never stop the checks, while each
 * failing hard check returns false at once, so later checks are skipped. The class attributes
 * declare the controls, events, subroutines and variables that the node contributes.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Wiki;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.NodeAssistant;
using Jalnora.SELDAZO.Common.NodeAssistant.UIGeneric;
using Jalnora.SELDAZO.Common.NodeConfirmation;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.MetadataViewer;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.WebForm.Client;
using Jalnora.SELDAZO.ObjectDesigner.WebForm.Common;
using Jalnora.SELDAZO.ObjectDesigner.WebForm.Interop;
using Jalnora.SELDAZO.ObjectDesigner.WebForm.Parsers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using SELDAZO.Packages;
using SELDAZO.Packages.SELDAZOCommonProperties;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs an internal key with the name the item carries in the generated object,
    // along with its type and visibility. Several variable names embed an {InternalName} token
    // instead of a fixed name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.AlwaysHidden, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.AlwaysHidden, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysHidden, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysHidden, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysHidden, "TableConditionalConfirm", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.AlwaysHidden, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.AlwaysHidden, "PopOver_WC", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysHidden, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysHidden, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysHidden, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysVisible, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysVisible, "PopOver_UC.ClearComponent", true)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.AlwaysHidden, "Message", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.AlwaysHidden, "TrnContext", false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.AlwaysHidden, "Window", false)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.AlwaysHidden, "TrnContextAtt", false)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.AlwaysHidden, "ServerDateVariable", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.AlwaysHidden, "ServerNowVariable", true)]

    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.AlwaysHidden, "GridStateFilterValue", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.AlwaysHidden, "GridStateKey", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]

    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]

    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.AlwaysHidden, "ConfirmationRequired", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.AlwaysHidden, "ConfirmMessage", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]

    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AlwaysHidden, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.AlwaysHidden, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]

    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AlwaysHidden, "ControlsListItem", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.AlwaysHidden, "WizardData", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.AlwaysHidden, "ColumnTitle", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.AlwaysHidden, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.AlwaysHidden, "AttributeName", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.AlwaysHidden, "GridColumns", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.AlwaysHidden, "CurrentColumn", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.AlwaysHidden, "GridColumn", true)]

    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysVisible, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.AlwaysVisible, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AlwaysHidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.AlwaysHidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.AlwaysHidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    /*For Wizard generation */
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.AlwaysHidden, "FoundColumn", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.AlwaysHidden, "WizardStepCompleted", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.AlwaysHidden, "SavedGridView", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.AlwaysHidden, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.AlwaysHidden, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.AlwaysHidden, "WizardItemInCollection", true)]
    /*For Wizard generation */

    /* PopOver */
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.AlwaysHidden, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.AlwaysHidden, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.AlwaysHidden, "PopOverSelectedUrl", true)]
    /*  PopOver */
    /*Activity Log*/
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
                               IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // The result reflects only errors, because warnings are added without changing the return
        // value. For example, a form that has a wizard main panel, a valid prompt panel and valid
        // references, and is not inside a wizard, returns true after those three checks.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The responsive generator checks ResponsiveLayoutObject and any other generator
            // checks LayoutObject, so changing the generator changes which reference is validated.
            KBObjectReference layoutObj = WebFormGenerator == WebFormGenerators_Enum.LayoutResponsive ?
                this.ResponsiveLayoutObject : LayoutObject;
            if (layoutObj != null)
            {
                // The reference is resolved against the parent's model. A reference that cannot be
                // resolved gives null, and the layout checks are then skipped without any message.
                KBObject layoutKbObj = (KBObject)layoutObj.Resolve(KbParent.Model);
                if (layoutKbObj != null)
                {
                    // There are two warning paths: an object marked as a layout whose
                    // LanviRa_LayoutType is not Responsive, and an object that is not marked as a
                    // layout at all. Both point to the form designer and a help link, and neither
                    // fails validation.
                    if (layoutKbObj.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        // A layout whose type is Responsive passes without any message.
                        if (layoutKbObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Responsive)
                        {
                            output.Add(
                                new OutputError("The selected layout, " + layoutKbObj.Name + " is using complex layout.\n" +
                                   "When using LayoutResponsive layout type, the complete dialog must be created using Grid.(Problem 1).\n\n" +
                                   "Click here for more information.",
                                   MessageLevel.Warning, new IPosition[]
                                        {
                                            new FormDesignerPosition(this),
                                            new UrlPosition("http://wiki.toolsdocs.example/docs/servlet/hwikibypageid?20802", Constants.FollowTheLinkToSeeMachineResolution)
                                        }
                                )
                            );
                        }
                    }
                    else
                    {
                        output.Add(
                            new OutputError("The selected layout, " + layoutKbObj.Name
                               + " is using complex layout.\nWhen using LayoutResponsive layout type, complete dialog must be created using Grid.\n\nClick here for more information.",
                               MessageLevel.Warning, new IPosition[]
                                    {
                                        new FormDesignerPosition(this),
                                        new UrlPosition("http://wiki.toolsdocs.example/docs/servlet/hwikibypageid?20802", Constants.FollowTheLinkToSeeMachineResolution)
                                    }
                            )
                        );
                    }
                }
            }
            // The deprecated multirow setting only adds a warning, and validation continues with
            // the wizard checks.
            if (this.UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Messages.LayoutObjectRequired, MessageLevel.Warning, new IPosition[]
                {
                    new FormDesignerPosition(this),
                    new UrlPosition("http://wiki.toolsdocs.example/docs/servlet/hwikibypageid?21032", "Follow the link to see how to do this")
                }));
            }
            // Having more than one wizard node is the first hard failure. It returns before any
            // wizard-specific check, so a form with two wizard nodes reports no prompt-panel,
            // reference or parm-rule errors.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(Messages.UsesOnlyOneWizard, MessageLevel.Error));
                return false;
            }
            // Without a wizard main panel the node passes at this point, because the prompt panel,
            // wizard reference and parm rule checks all depend on one being set.
            if (this.WizardMainPanel == null)
            {
                return true;
            }
            // The error for an invalid prompt panel is added here because ValidatePromptPanel
            // takes no output collection to report into.
            if (!ValidatePromptPanel())
            {
                output.Add(new OutputError("The prompt panel configuration is not valid.", MessageLevel.Error));
                return false;
            }
            // ValidateWizardReferences receives the output collection itself, so nothing more is
            // added at this level when it fails.
            if (!ValidateWizardReferences(output))
            {
                return false;
            }
            // Only a form inside a wizard has its parm rule checked, and the result of that check
            // becomes the result of the whole method.
            if (IsInsideWizard())
            {
                return ValidateParmRuleInsideSlot(output);
            }
            return true;
        }
        // Returns false and adds an error when the rule source holds text between a "parm(" opener
        // and a ";" delimiter. Otherwise it returns true and adds nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            string bodyRule = string.Empty;
            // An existing object takes its rule text from what is read from disk, while a new
            // object takes the text of the in-memory RuleObject.
            if (ExistObject)
            {
                bodyRule = ReadRuleFromDisk();
            }
            else
            {
                bodyRule = this.RuleObject.GetText();
            }
            // IgnoreStrings is set on the parser before the search runs, so it applies to the
            // GetByDelim call that follows.
            BasicParser parser = new BasicParser(bodyRule);
            parser.IgnoreStrings = true;
            // A non-null result is treated as a parm rule being present. For example, rule text
            // "parm(in:&Id);" yields a match, so the error is added and false is returned.
            string strOut = parser.GetByDelim("parm(", ";");
            if (strOut != null)
            {
                // The message quotes the trimmed RuleObject.Text whichever source was parsed. It
                // carries only a help link and no form-designer position, unlike the layout
                // warnings.
                output.Add(new OutputError(Messages.ParmRuleNotSupportedInsideWizardShape + " (" + this.RuleObject.Text.Trim() + ").",
                    MessageLevel.Error, new IPosition[]
                    {
                        new UrlPosition("http://wiki.toolsdocs.example/docs/servlet/wiki?21515", Constants.FollowTheLinkToSeeMachineResolution)
                    }));
                return false;
            }
            return true;
        }
    }
}
