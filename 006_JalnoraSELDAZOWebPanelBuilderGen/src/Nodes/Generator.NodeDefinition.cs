using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Elements;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Support;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Framework;
using SELDAZO.Packages.SELDAZOCommonProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.FixedAndProtected)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.FixedAndProtected, "Section_CondConf_Dialog_Inner")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.FixedAndProtected, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.FixedAndProtected, "I_ButtonConfirmNo")]

    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.FixedAndProtected)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.FixedAndProtected)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.FixedAndProtected)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Included, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.UserDefined, 
				@"'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.UserDefined, 
				@"'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.FixedAndProtected)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.FixedAndProtected)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Included,
			   "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.UserDefined,
				   "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", typeof(global::LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Dynamic, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Dynamic, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Included, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Included, "InCollection")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Dynamic, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Included, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Dynamic, "GridStateFilterValue")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Dynamic, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Dynamic, "GridStateKey")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Dynamic, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Dynamic, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Included, "ActivityListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Dynamic, "ConfirmMessage")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Included, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Included, "ActivityList")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Included, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsListItem")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Included, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Dynamic, "ControlsListItem")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Dynamic, "ServerDateVariable")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic, "GridColumn")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Dynamic, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Dynamic, "ColumnTitle")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Dynamic, "GridColumnSelectedByDefault")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Dynamic, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, false)]
	[MethodDef("OpenPage", MethodType_Enum.MethodDefinition, MethodVisibilityType_Enum.UserDefined, 
				@"'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Dynamic, "MultipleFilterItem_{InternalName}")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Fixed, false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Dynamic)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Dynamic, "WizardStepCompleted")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Dynamic)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Dynamic, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic, "WizardData")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Dynamic, "WizardItemInCollection")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Dynamic, "CurrentColumn")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Dynamic, "WizardItemIndex")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Dynamic, "FoundColumn")]

    public partial class WebFormNode : BaseDesignerRootNode, 
                                       IVariablesGenerator, 
                                       IMethodsGenerator,
									   IWebFormGenerator,
                                       IRulesGenerator,
                                       IGetCommands,
                                       INodeGetDefaultValue,
                                       IAbstractWebFormGenerator,
                                       ISelectWebFormGenerator,
                                       INodeIsVisibleProperty,
                                       ILanviRaPreview,
                                       IHTMLFormProcessor,
                                       IDynamicVariablesGenerator
    {

        protected override bool InternalValidateData(OutputMessages output)
        {
                          
            // Pages that run inside a wizard or a slot get only the parm rule check. The layout
            // and wizard reference checks below never run for them, and the result of the parm
            // check is the whole result.
            if (IsInsideWizard())
            {
                return ValidateParmRuleInsideSlot(output);

            }
            else
            {
                // The SD generator is not checked for a layout panel at all.
                if (WebFormGenerator != WebFormGenerators_Enum.SD)
                {
                    // AF reads the classic LayoutObject, and every other non-SD generator reads
                    // ResponsiveLayoutObject. If the chosen reference is null, the layout checks
                    // are skipped.
                    KBObjectReference layoutObjectRef = (WebFormGenerator == WebFormGenerators_Enum.AF) ? this.LayoutObject : this.ResponsiveLayoutObject;

                    if (layoutObjectRef != null)
                    {
                        // The direct cast throws if the referenced object is not a WebPanel. A
                        // reference that resolves to null is skipped without any message.
                        var layoutObject = (WebPanel)this.KB.DesignModel.Objects.Get(layoutObjectRef);
                        if (layoutObject != null)
                        {
                            // The referenced panel must be flagged as a layout. If it is not, only
                            // this error is reported and the layout type is not examined.
                            if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                            {
                                output.Add(new OutputError(Strings.LayoutIsNotAnAFPanel.Format(layoutObject.GetName()), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", (string)Strings.NotAllowPramRuleLinkWiki)));
                            }
                            else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") == global::SELDAZO.Packages.SELDAZOCommonProperties.LayoutType_Enum.ResponsiveLayout)
                            {
                                if (WebFormGenerator == WebFormGenerators_Enum.AF)
                                {
                                    output.Add(new OutputError(Strings.ResponsiveInUsingLogicError, MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", (string)Strings.NotAllowPramRuleLinkWiki)));
                                }
                            }
                            else if (WebFormGenerator == WebFormGenerators_Enum.SmoothUI)
                            {
                                output.Add(new OutputError(Strings.ResponsiveNotInUsingLogicError, MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", (string)Strings.NotAllowPramRuleLinkWiki)));
                            }
                        }
                    }
                }

                // Layout errors above are added to output but do not change the return value. With
                // the current multirow logic the page validates as true even when such errors were
                // reported.
                if (!UseDeprecatedMultirowLogic)
                {
                    return true;
                }
                else
                {
                    // More than one wizard node ends validation at once, so the warning and
                    // reference checks below do not run.
                    if (this.GetWizardNodesQuantity() > 1)
                    {
                        output.Add(new OutputError(Strings.MoreThanWizardMainPanelError, MessageLevel.Error));
                        return false;
                    }
                    // Lacking SmoothUX is reported only as a warning and does not fail validation.
                    if (!HasSmoothUX())
                    {
                        output.Add(new OutputError(Strings.CompatibilityModeMessage, MessageLevel.Warning, new FormDesignerPosition(this)));
                    }
                    // The wizard reference check runs last. Its failure is the only other path
                    // that returns false in the deprecated mode.
                    if (!ValidateWizardReferences(output))
                        return false;

                    return true;
                }
            }
        }


        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            // Every rule part's source is joined into one string with no separator, so a parm rule
            // in any part is found. An empty RuleParts list gives an empty string, which cannot
            // match, and the page passes.
            string rules = string.Empty;
            foreach (var item in this.Panel.RuleParts)
            {
                rules += item.Source;
            }
            // If have not parm rule.
            var parser = new BasicParser(rules);

            // The match is case-insensitive, starts at position 0, and runs from "parm(" up to the
            // next ";". Any single hit is enough to reject the page.
            var found = parser.FirstMatch(@"parm(", ";", i: 0, ignoreCase: true);
            if (found != null)
            {
                // This error carries only a wiki link, with no designer position. It is reported
                // against the panel's reference name.
                output.Add(new OutputError(Strings.NotAllowPramRuleInsideSlot.Format(this.Panel.ReferenceName), MessageLevel.Error,
                    new UrlPosition(@"http://wiki.example/servlet/wiki?21515", (string)Strings.NotAllowPramRuleLinkWiki)));

                return false;
            }
            return true;
        }

        // Confirms that the panel named in WizardMainPanel has a designer root that is a
        // WebFormNode, and that its own WizardMainPanel points back to itself. Only that
        // self-referencing case returns true.
        private bool ValidateWizardReferences(OutputMessages output)
        {
            // A reference that is not a WebPanel becomes null through the "as" cast.
            var wizardMainPanel = (WizardMainPanel.Reference as WebPanel);
            FormDesignerPart pnlPart = wizardMainPanel.Parts.Get<FormDesignerPart>();
            WebFormNode wfd = null;
            // A main panel without a FormDesignerPart falls through to the generic reference error
            // at the end.
            if (pnlPart != null)
            {
                wfd = pnlPart.Get() as WebFormNode;
                // The part exists but its root node is not a WebFormNode. The error is positioned
                // on the WizardMainPanel property so the designer can highlight it.
                if (wfd == null)
                {
                    output.Add(new OutputError(Strings.NotWfdReferenceError(wizardMainPanel.ToString(),
                                                                            this.Panel.ToString()),
                                                                            MessageLevel.Error,
                                                                            new FormDesignerPosition(this, "WizardMainPanel")));
                    return false;
                }
                else if (wfd.WizardMainPanel != null)
                {
                    // The main panel's node must name itself as the wizard main panel. For
                    // example, step page B pointing to main page A passes only when A's node also
                    // points to A.
                    if ((wfd.WizardMainPanel.Reference as WebPanel) != wizardMainPanel)
                    {
                        output.Add(new OutputError(Strings.NotWizardMainPanelReferenceError(wizardMainPanel.ToString(),
                                                                                            "WizardMainPanel",
                                                                                            this.Panel.ToString()),
                                                                                            MessageLevel.Error));
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            // This is reached when there is no designer part, when the main panel's
            // WizardMainPanel is unset, or after the mismatch branch.
            output.Add(new OutputError(Strings.NotWizardMainPanelReferenceError(wizardMainPanel.ToString(),
                                                                                "WizardMainPanel",
                                                                                this.Panel.ToString()),
                                                                                MessageLevel.Error));
            return false;
        }

        #region WFD Legacy Logic (Deprecated)
        // Legacy multirow code is generated when the deprecated flag is set, or when SmoothUX is
        // absent even if the flag is off. This matches the compatibility warning raised during
        // validation.
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
        }
        #endregion
        


    }
}
