/*
 * Validates a web form designer node before generation, adding errors and warnings to the supplied
 * output and returning whether validation passed. InternalValidateData takes one of two paths.
 * Inside a wizard, the only check is that the panel's rules hold no parm rule. Otherwise it checks
 * the chosen layout object against the selected generator. Only when the deprecated multirow logic
 * is on does it also check the wizard node count, smooth UX and the wizard main panel reference.
 * Layout problems add errors but do not by themselves make the result false.
 */
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework;
using SELDAZO.Packages.SELDAZOCommonProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using BasicParser = LanviRa.Utils.Helpers.BasicParser;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Strings = Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {

        /// <summary>
        /// False comes only from the parm rule check inside a wizard or from the deprecated
        /// multirow branch; layout errors are added to output, yet the method still returns true
        /// when deprecated multirow logic is off.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
                          
            if (IsInsideWizard())
            {
                // Inside a wizard the layout and wizard reference checks are skipped entirely, so
                // the result depends only on the parm rule search.
                return ValidateParmRuleInsideSlot(output);

            }
            else
            {
                // The SD generator skips the layout check; AF reads LayoutObject, and every other
                // generator reads ResponsiveLayoutObject.
                if (WebFormGenerator != WebFormGenerators_Enum.SD)
                {
                    KBObjectReference layoutObjectRef = (WebFormGenerator == WebFormGenerators_Enum.AF) ? this.LayoutObject : this.ResponsiveLayoutObject;

                    if (layoutObjectRef != null)
                    {
                        // This is a direct cast, so a resolved object that is not a WebPanel
                        // raises an exception instead of skipping the checks; a null result skips
                        // them.
                        var layoutObject = (WebPanel)this.Model.KB.DesignModel.Objects.Get(layoutObjectRef);
                        if (layoutObject != null)
                        {
                            // Three combinations are rejected: an object not marked as a layout, a
                            // responsive layout under AF, and a non-responsive layout under
                            // SmoothUI. Any other pairing passes with no message.
                            if (!layoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                            {
                                output.Add(new OutputError(string.Format(Strings.LayoutIsNotAnAFPanel, layoutObject.Name), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Strings.NotAllowPramRuleLinkWiki)));
                            }
                            else if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") == global::SELDAZO.Packages.SELDAZOCommonProperties.LayoutType_Enum.ResponsiveLayout)
                            {
                                if (WebFormGenerator == WebFormGenerators_Enum.AF)
                                {
                                    output.Add(new OutputError(Strings.ResponsiveInUsingLogicError, MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Strings.NotAllowPramRuleLinkWiki)));
                                }
                            }
                            else if (WebFormGenerator == WebFormGenerators_Enum.SmoothUI)
                            {
                                output.Add(new OutputError(Strings.ResponsiveNotInUsingLogicError, MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition(@"http://wiki.example/servlet/hwikibypageid?20802", Strings.NotAllowPramRuleLinkWiki)));
                            }
                        }
                    }
                }

                // With the deprecated multirow logic off, validation ends here as success.
                if (!UseDeprecatedMultirowLogic)
                {
                    return true;
                }
                else
                {
                    // More than one wizard node is fatal and returns before the compatibility and
                    // reference checks run.
                    if (this.GetWizardNodesQuantity() > 1)
                    {
                        output.Add(new OutputError(Strings.MoreThanWizardMainPanelError, MessageLevel.Error));
                        return false;
                    }
                    // A missing smooth UX only adds a warning and does not change the result.
                    if (!HasSmoothUX())
                    {
                        output.Add(new OutputError(Strings.CompatibilityModeMessage, MessageLevel.Warning, new FormDesignerPosition(this)));
                    }
                    if (!ValidateWizardReferences(output))
                        return false;

                    return true;
                }
            }
        }


        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            string rules = string.Empty;
            foreach (var item in this.Panel.Parts.OfType<RulesPart>())
            {
                // Part sources are joined with no separator, so the end of one part runs straight
                // into the start of the next.
                rules += item.Source;
            }
            // If have not parm rule.
            var parser = new BasicParser(rules);

            var found = parser.GetBlock(new[] { @"parm(" }, new[] { ";" }, fromLine: 0, ignoreCase: true);
            if (found != null)
            {
                output.Add(new OutputError(string.Format(Strings.NotAllowPramRuleInsideSlot, this.Panel.Name), MessageLevel.Error,
                    new UrlPosition(@"http://wiki.example/servlet/wiki?21515", Strings.NotAllowPramRuleLinkWiki)));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes only when the reference resolves to a WebPanel whose designer part has a
        /// WebFormNode root, and that node's own WizardMainPanel resolves back to the same panel.
        /// Every other path adds an error and returns false, including a missing designer part or a
        /// null WizardMainPanel on the target node.
        /// </summary>
        private bool ValidateWizardReferences(OutputMessages output)
        {
            // A reference that is not a WebPanel, or to an object that no longer exists, becomes
            // null through the "as" cast and is reported as a reference error.
            var wizardMainPanel = (WizardMainPanel.GetKBObject(Model) as WebPanel);
            if (wizardMainPanel == null)
            {
                // The reference itself fills the first format slot here, because no object was
                // resolved to name.
                output.Add(new OutputError(string.Format(Strings.NotWizardMainPanelReferenceError, WizardMainPanel, "WizardMainPanel", this.Panel.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                return false;
            }
            FormDesignerPart pnlPart = wizardMainPanel.Parts.Get<FormDesignerPart>();
            WebFormNode wfd = null;
            if (pnlPart != null)
            {
                wfd = pnlPart.RootElement as WebFormNode;
                if (wfd == null)
                {
                    output.Add(new OutputError(string.Format(Strings.NotWfdReferenceError, wizardMainPanel.ToString(),
                                                                            this.Panel.ToString()),
                                                                            MessageLevel.Error,
                                                                            new FormDesignerPosition(this, "WizardMainPanel")));
                    return false;
                }
                else if (wfd.WizardMainPanel != null)
                {
                    // The target node's reference is resolved against this node's Model, then
                    // compared with the panel found above.
                    if ((wfd.WizardMainPanel.GetKBObject(Model) as WebPanel) != wizardMainPanel)
                    {
                        output.Add(new OutputError(string.Format(Strings.NotWizardMainPanelReferenceError, wizardMainPanel.ToString(),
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
            output.Add(new OutputError(string.Format(Strings.NotWizardMainPanelReferenceError, wizardMainPanel.ToString(),
                                                                                "WizardMainPanel",
                                                                                this.Panel.ToString()),
                                                                                MessageLevel.Error));
            return false;
        }

        #region WFD Legacy Logic (Deprecated)
        /// <summary>
        /// True when either the deprecated flag is set or smooth UX is absent; for example, the
        /// flag false with HasSmoothUX false still gives true.
        /// </summary>
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
        }
        #endregion
        


    
        // The validations read the web panel that owns this designer (its rule parts and names)
        // through it.
        public WebPanel Panel
        {
            // Yields null when KBObject is not a WebPanel; the validation methods use it without a
            // null check, so they expect a WebPanel owner.
            get { return KBObject as WebPanel; }
        }
}
}
