/*
 * Checks a web form node's design data and reports problems as warnings or errors in an
 * OutputMessages collection. The class attributes declare the controls, events, user methods and
 * variables tied to the node. InternalValidateData first picks the layout reference that matches
 * the form generator and checks that layout, then flags the deprecated multirow logic and limits
 * the form to one wizard step. When a wizard main panel is referenced, it runs
 * ValidateWizardReferences and, for panels inside a wizard, ValidateParmRuleInsideSlot. Warnings
 * never change the result; only errors make it return false. ShouldGenerateDeprecatedMultirowLogic
 * combines the deprecated-logic flag with HasSmoothUX.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using SELDAZO.Packages.SELDAZOCommonProperties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef entry pairs a key string with kind and visibility
    // enums, a second name string and a closing boolean. The entries are not grouped by kind, so
    // look one up by its first string. Some variable names hold an {InternalName} token exactly as
    // written here.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.EventHandler, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.EventHandler, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.EventHandler, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Temp, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Temp, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Temp, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Temp, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Temp, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Temp, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Temp, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Temp, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Temp, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Temp, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Temp, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Temp, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Temp, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Temp, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Temp, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Temp, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Temp, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Temp, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Temp, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Temp, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Temp, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Temp, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Temp, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Temp, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Temp, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Temp, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Temp, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Temp, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        // Runs the checks in a fixed order and stops at the first blocking error. For example, a
        // responsive form whose layout is not Smart, with no wizard step and no WizardMainPanel,
        // gets one warning and returns true.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The layout is read from a different property depending on the generator, so
            // validation checks the layout that generation will actually use.
            KBObjectReference layoutReference;
            if (WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                layoutReference = ResponsiveLayoutObject;
            }
            else
            {
                layoutReference = LayoutObject;
            }

            // A missing reference, or one that does not resolve to a KBObject, skips the layout
            // checks without a message.
            if (layoutReference != null)
            {
                KBObject layout = layoutReference.GetObject(Part.Model) as KBObject;
                if (layout != null)
                {
                    // The two layout checks exclude each other: the layout type is only inspected
                    // once the object is known to be a layout. Both only warn, so validation goes
                    // on.
                    if (!layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        output.Add(new OutputError(String.Format("WebPanel {0} must be inside the default layout or a responsive layout.", layout.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802", "Follow the link for more information") }));
                    }
                    else if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Smart)
                    {
                        output.Add(new OutputError(String.Format("WebPanel {0} must have the LanviRa_LayoutType property set to Smart.", layout.Name), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?20802", "Follow the link for more information") }));
                    }
                }
            }

            // The deprecated multirow flag only produces a warning and never blocks validation.
            if (UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError("This web panel uses the deprecated multirow logic. It is recommended to update it.", MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.docs.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this") }));
            }

            // More than one wizard step is a hard error and ends validation before any wizard
            // reference is examined.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError("There can only be one wizard step", MessageLevel.Error));
                return false;
            }

            // Without a wizard main panel there is nothing more to check. From here on,
            // WizardMainPanel is known to be non-null, and ValidateWizardReferences relies on
            // that.
            if (WizardMainPanel == null)
            {
                return true;
            }

            // A panel that points at a wizard main panel must itself contain a wizard step. The
            // check is made on the part's root node, cast to WebFormNode.
            if (!(Part.RootNode as WebFormNode).HasWizardStepNode())
            {
                output.Add(new OutputError("A web panel that references a wizard main panel must contain a wizard step", MessageLevel.Error));
                return false;
            }

            // ValidateWizardReferences has already written its own messages, so this step only
            // passes its failure along.
            if (!ValidateWizardReferences(output))
            {
                return false;
            }

            // The parm-rule check applies only when the panel is inside a wizard. Otherwise the
            // references found valid above are enough.
            if (!IsInsideWizard())
            {
                return true;
            }

            return ValidateParmRuleInsideSlot(output);
        }

        // Returns true when the panel's rules contain no parm rule, and false after adding an
        // error when one is found.
        bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            string rulesSource = (Part.KBObject as WebPanel).Rules.Source;
            // The search runs on the rules source as returned by the document's rules processor,
            // not on the raw text.
            rulesSource = Part.Document.RulesProcessor.Preprocess(rulesSource);
            // Searches from offset 0 for "parm(" up to a ";". A null result means no parm rule
            // exists, so the panel passes.
            if (BasicParser.FindBeginningOfMethod(new BasicParser(rulesSource), new[] { "parm(" }, new[] { ";" }, 0, true) == null)
            {
                return true;
            }

            // Reaching this point means a parm rule was found. That is an error for a panel whose
            // content fills another panel's slot.
            output.Add(new OutputError(String.Format("The web panel {0} has a parm rule in the layout slot. Slots that receive content from another panel cannot contain a parm rule.", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new UrlPosition("http://wiki.docs.example/servlet/wiki?21515", "Follow the link for more information") }));
            return false;
        }

        // Resolves the referenced main panel and checks that it is a web panel with a form
        // designer part and document. If its root is a WebFormNode, it must also have a wizard
        // main node, and that node should list this panel. The first three failures are errors
        // that return false; the last one only warns.
        bool ValidateWizardReferences(OutputMessages output)
        {
            // The cast yields null when the reference resolves to something other than a WebPanel,
            // and that is reported as an invalid main panel.
            WebPanel wizardMainPanel = WizardMainPanel.GetObject(Part.Model) as WebPanel;
            if (wizardMainPanel == null)
            {
                output.Add(new OutputError(String.Format("Referenced wizard main panel in {0} is not a valid web panel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                return false;
            }

            // Without a form designer part or its document, the main panel cannot be inspected as
            // a designer panel, so two errors are added and validation fails.
            FormDesignerPart mainPanelDesignerPart = wizardMainPanel.Parts.Get<FormDesignerPart>();

            if (mainPanelDesignerPart == null || mainPanelDesignerPart.Document == null)
            {
                output.Add(new OutputError(String.Format("Referenced wizard main panel {1} in {0} doesn't seem to be an smart device web panel", Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format("Check that {0} is a valid value for the {1} property of {2}.", wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error));
                return false;
            }

            // When the main panel's root node is not a WebFormNode, its wizard structure is not
            // checked and the reference is accepted.
            if (!(mainPanelDesignerPart.RootNode is WebFormNode))
            {
                return true;
            }

            WebFormNode mainPanelWFN = mainPanelDesignerPart.RootNode as WebFormNode;

            // A main panel with no wizard main node cannot act as the wizard's main panel. Both
            // messages point the user at the WizardMainPanel property.
            if (mainPanelWFN.GetWizardMainNode() == null)
            {
                output.Add(new OutputError(String.Format("WizardMainPanel property in the wizard step {0} is not referencing a valid Wizard Main Panel, this error may be caused by a change in the WizardMainPanelProperty the wizard is referencing.", Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format("Check that {0} is a valid value for the {1} property of {2}.", wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error));
                return false;
            }

            // If the main panel's related-panel list does not contain this web panel, the mismatch
            // is only reported as warnings. The method still returns true, so validation is not
            // blocked.
            if (!((WizardMainNode)mainPanelWFN.GetWizardMainNode()).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
            {
                output.Add(new OutputError(String.Format("WizardMainPanel property in the wizard step {0} is not referencing a valid Wizard Main Panel, this error may be caused by a change in the WizardMainPanelProperty the wizard is referencing.", Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
                output.Add(new OutputError(String.Format("Check that {0} is a valid value for the {1} property of {2}.", wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Warning));
            }

            return true;
        }

        // Returns true when the deprecated flag is set or the form lacks smooth UX. For example,
        // with the flag false and HasSmoothUX false, the result is true; only the flag false and
        // HasSmoothUX true gives false.
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            return UseDeprecatedMultirowLogic || !HasSmoothUX();
        }
    }
}
