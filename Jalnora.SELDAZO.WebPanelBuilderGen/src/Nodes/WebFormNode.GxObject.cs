/*
 * Checks a web panel's form designer node before generation: the layout object it points to, use
 * of the older multirow logic, and the wizard rules. The class attributes declare the node
 * definition and the controls, methods and variables the node works with. InternalValidateData
 * runs every check in a fixed order. Warnings are added to the output without stopping it, while
 * the first error returns false. The wizard checks, ValidateWizardReferences and then
 * ValidateParmRuleInsideSlot, run only when a wizard main panel is set and the object has no more
 * than one wizard node.
 */
#pragma warning disable 1591

using System;
using System.Windows.Forms;
using System.Linq;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;

using Artech.Common.Properties;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using SELDAZO.Packages.SELDAZOCommonProperties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef pairs a key with a second name given after the
    // visibility value, and the two can differ: ContextualHelpControlsList pairs with
    // ControlsList, StepCompleted with WizardStepCompleted. Three variable names embed an
    // {InternalName} token.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.SendCall, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.SendCall, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]

    [MethodDef("Refresh", MethodType_Enum.Code, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Code, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.SendCall, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.StructuralElement, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Code, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SendCall, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]

    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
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
        /// <summary>
        /// Returns false at the first failed error check and true otherwise; warnings never change
        /// the result. The order is layout, deprecated multirow logic, wizard count, main panel
        /// presence, required wizard item, wizard references, and finally the parm rule check for
        /// panels inside a wizard.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // When WebFormGenerator is None the responsive layout is the one checked, otherwise
            // LayoutObject; a null reference skips all layout checks.
            KBObjectReference layoutReference = WebFormGenerator == WebFormGenerators_Enum.None ? ResponsiveLayoutObject : LayoutObject;
            if (layoutReference != null)
            {
                // A reference that does not resolve against the model is passed over with no
                // message.
                KBObject layoutObject = (KBObject)layoutReference.Resolve(Part.Model);
                if (layoutObject != null)
                {
                    // Only objects flagged IsLayout have their layout type checked; any other
                    // object gets the not-a-layout warning instead. Both cases are warnings, so
                    // validation continues to the multirow and wizard checks.
                    if (layoutObject.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        // The type is read through the property name LanviRa_LayoutType, and any
                        // value other than WebPanel raises the wrong-type warning with the
                        // layout's name.
                        if (layoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WebPanel)
                        {
                            // The positions let the message lead back to this designer node and to
                            // a help page.
                            output.Add(new OutputError(string.Format(Messages.LayoutObjectWrongLayoutType, layoutObject.Name), MessageLevel.Warning, new IPosition[] {
                                    new FormDesignerPosition(this),
                                    new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.HelpLinkGoTo)
                            }));
                        }
                    }
                    else
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutObjectNotLayout, layoutObject.Name), MessageLevel.Warning, new IPosition[] {
                                new FormDesignerPosition(this),
                                new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", Messages.HelpLinkGoTo)
                        }));
                    }
                }
            }

			// Only a warning; ShouldGenerateDeprecatedMultirowLogic still returns true while this
			// property is set.
			if (UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(Messages.DeprecatedMultirowLogic, MessageLevel.Warning, new IPosition[] {
						new FormDesignerPosition(this),
						new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")
						}));
			}

            // Zero or one wizard node passes; two or more is an error that ends validation before
            // any wizard reference is checked.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(Messages.TooManyWizardsWithinObject
                    , MessageLevel.Error));
                return false;
            }

            // With no main panel set, the slot checks below do not apply and the form is valid at
            // this point.
            if (WizardMainPanel == null)
                return true;

            // Asks the root node of the form part whether it holds the item a wizard slot
            // requires; without it the panel cannot take part in the wizard, which is an error.
            if (!(Part.FormPart as WebFormNode).HasWizardRequiredItem())
            {
                output.Add(new OutputError(Messages.WizardMainPanelWithoutWizardItem
                    , MessageLevel.Error));
                return false;
            }

            // The helper writes its own messages, so only its result is passed on here.
            if (!ValidateWizardReferences(output))
                return false;

            // Only a panel inside a wizard has its rules searched for parm; its outcome becomes
            // the overall result.
            if (IsInsideWizard())
            {
                return ValidateParmRuleInsideSlot(output);
            }
            return true;
        }

        /// <summary>
        /// Builds one text from the designer document's rules followed by the web panel's rule
        /// source and searches it for a parm( … ; block. A rule such as parm(in:&amp;Id); in either
        /// source yields a block and an error naming this object; finding none returns true.
        /// </summary>
        private bool ValidateParmRuleInsideSlot(OutputMessages output) {
            string sourceCode = (Part.KBObject as WebPanel).Rules.Source;
            // The document rules are placed first, so a parm rule in either source is found by the
            // single search below.
            sourceCode = string.Concat(Part.Document.Rules, sourceCode);
            // A non-null block means a sequence from parm( up to a semicolon was found.
            if (new BasicParser(sourceCode).GetBlock(new string[] { "parm(" }, new string[] { ";" }, 0, true) != null)
            {
                output.Add(new OutputError(
                        string.Format(Messages.WizardSlotHasParmRule, Part.KBObject.QualifiedName.ToString()),
                        MessageLevel.Error,
                        new IPosition[] { new UrlPosition("http://wiki.vendor.example/servlet/wiki?21515", Messages.HelpLinkGoTo) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Goes through four steps, each able to fail: resolve the panel, get its form designer
        /// part and document, get its wizard node, and check that the wizard lists this panel. The
        /// first three failures are errors; the last only warns.
        /// </summary>
        private bool ValidateWizardReferences(OutputMessages output)
        {
            // A reference that does not resolve to a web panel is reported as an error. Reaching
            // this point requires WizardMainPanel to be non-null, which InternalValidateData
            // guarantees before calling.
            var wizardPanel = WizardMainPanel.Resolve(Part.Model) as WebPanel;
            if (wizardPanel == null)
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelWrong, Part.KBObject.QualifiedName.ToString(), WizardMainPanel.ToString())
                    , MessageLevel.Error,
                    new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                return false;
            }
            // The main panel's form designer part holds the wizard node that the later steps
            // inspect.
            var formPart = wizardPanel.Parts.Get<FormDesignerPart>();

            // A missing part or document gives two errors: one placed on this node's
            // WizardMainPanel property, and one naming the main panel and the property to set.
            if (formPart == null || formPart.Document == null)
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelWrong, Part.KBObject.QualifiedName.ToString(), wizardPanel.QualifiedName.ToString())
                    , MessageLevel.Error,
                    new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelMissing, wizardPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString())
                    , MessageLevel.Error));
                return false;
            }

            // When the part's root is not a WebFormNode, the checks stop here and the reference
            // counts as valid with no message.
            var formNode = formPart.FormPart as WebFormNode;
            if (formNode == null)
                return true;

            // A main panel without a wizard node cannot link to this slot; the same pair of
            // messages as above is reported, as errors.
            if (formNode.WizardNode == null)
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelMissingWizardLinks, Part.KBObject.QualifiedName.ToString(), wizardPanel.QualifiedName.ToString())
                    , MessageLevel.Error,
                    new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelMissing, wizardPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString())
                    , MessageLevel.Error));
                return false;
            }

            // The wizard lists its related panels; if this panel is not among them, the pair of
            // messages is reported as warnings and the method still returns true.
            if (!((WizardMainNode)formNode.WizardNode).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
            {
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelMissingWizardLinks, Part.KBObject.QualifiedName.ToString(), wizardPanel.QualifiedName.ToString())
                    , MessageLevel.Warning,
                    new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(string.Format(Messages.WizardMainPanelMissing, wizardPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString())
                    , MessageLevel.Warning));
            }

            return true;
        }


        /// <summary>
        /// True when the deprecated logic is switched on or the object lacks smooth UX. For
        /// example, with the property off and HasSmoothUX false the result is true; it is false
        /// only when the property is off and smooth UX is on.
        /// </summary>
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return (UseDeprecatedMultirowLogic || !HasSmoothUX());
        }
    }
}
