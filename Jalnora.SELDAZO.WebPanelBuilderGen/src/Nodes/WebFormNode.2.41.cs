/*
 * Checks a web form designer node before generation and reports problems as warnings or errors in
 * an output message list. InternalValidateData first warns about an unsuitable layout object and
 * about deprecated multirow logic. It then checks the wizard setup. More than one wizard main node
 * is an error. A form that names a wizard main panel must hold a wizard step node and be linked
 * both ways with that main panel. When IsInsideWizard holds, ValidateParmRuleInsideSlot finally
 * rejects a parm rule in the form's rules source. A false result marks the data invalid; warnings
 * alone leave the result true.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UIObjects;
using Artech.Common.Diagnostics;
using Artech.Common.Errors;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Parms;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ApiRest;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Serializer;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Responsive;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOverHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using SELDAZO.Packages.SELDAZOCommonProperties;
using System.Linq;
using Artech.Common;
using Jalnora.SELDAZO.Common.Helpers.String;
using Jalnora.SELDAZO.ObjectDesigner.ContextualHelp;
using Jalnora.SELDAZO.ObjectDesigner.Generators.AutocompleteGenerators;
using Jalnora.SELDAZO.ObjectDesigner.UDM.MultiEditors;
using Artech.Architecture.Common.Objects.ObjectOrigins;
using Jalnora.SELDAZO.Common.CodeParseHelper.State;
using Jalnora.SELDAZO.Common.Helpers.VersionControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Modern;
using Jalnora.SELDAZO.ObjectDesigner.Generator.RelationshipEditor;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes list, by key, the variables, methods and controls this node adds to the
    // generated web panel, with the visibility and generated name of each; the two ActivityLog
    // variables carry only a key.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NO_PROPERTY, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NO_PROPERTY, "GridStateKey")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NO_PROPERTY, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.NO_PROPERTY, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.NO_PROPERTY, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PROPERTY, "GridState")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NO_PROPERTY, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NO_PROPERTY, "WizardStepCompleted")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NO_PROPERTY, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NO_PROPERTY, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NO_PROPERTY, "ServerDateVariable")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NO_PROPERTY, "ConfirmMessage")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PROPERTY, "ControlsList")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PROPERTY, "ConfirmationSubId")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PROPERTY, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PROPERTY, "ActivityListItem")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NO_PROPERTY, "ControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PROPERTY, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PROPERTY, "InCollection")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NO_PROPERTY, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PROPERTY, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NO_PROPERTY, "LineSeparatorControlsListItem")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NO_PROPERTY, "GridColumn")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NO_PROPERTY, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NO_PROPERTY, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NO_PROPERTY, "AttributeName")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NO_PROPERTY, "ColumnTitle")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NO_PROPERTY, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.NO_EVENTS, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.USER_INPUT, MethodVisibilityType_Enum.USER_INPUT, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.NO_EVENTS, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NO_PROPERTY, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NO_PROPERTY, "ConfirmationRequired")]
    [VariableDef("ActivityLogProperties")]//No descripcion, because it may be null
    [VariableDef("ActivityLogProperty")]// no description, because it can be null
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NO_PROPERTY, "WizardItemIndex")] // not visible because will be set from JS
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NO_PROPERTY, "WizardMainSDT")] 
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NO_PROPERTY, "WizardItemInCollection")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NO_PROPERTY, "PopOverControls")] 
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NO_PROPERTY, "GridColumns")] 
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NO_PROPERTY, "CurrentColumn")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NO_PROPERTY, "FoundColumn")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NO_PROPERTY, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NO_PROPERTY, "PopOverSelectedUrl")]
    [MethodDef("StartPage", MethodType_Enum.USER_INPUT, MethodVisibilityType_Enum.USER_INPUT, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.USER_INPUT, MethodVisibilityType_Enum.USER_INPUT, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.EVENT, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.EVENT, "'ConfirmYes'")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.NO_PROPERTY, "I_ButtonConfirmYes")]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.BUTTON, ControlVisibilityType_Enum.NO_PROPERTY, "I_ButtonConfirmNo")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.SECTION, ControlVisibilityType_Enum.NO_PROPERTY, "Section_CondConf_Dialog")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PROPERTY, "PopOver_UC")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.NO_EVENTS, "PopOver_UC.ClearComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.EVENT, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.USER_INPUT, MethodVisibilityType_Enum.USER_INPUT, "'U_WizardConfirm'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.NO_EVENTS, "PopOver_UC.ActivateComponent")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SECTION, ControlVisibilityType_Enum.NO_PROPERTY, "Section_CondConf_Dialog_Inner")]
    [ControlDef("PopOverSection", ControlType_Enum.SECTION, ControlVisibilityType_Enum.PROPERTY, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.PROPERTY, "PopOver_WC")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.TABLE, ControlVisibilityType_Enum.NO_PROPERTY, "TableConditionalConfirm")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TABLE, ControlVisibilityType_Enum.NO_PROPERTY, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.NO_PROPERTY, "Confirm_Hidden_ActionsTable")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.NO_PROPERTY, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.NO_PROPERTY, "LineSeparatorUserControl")]
    public partial class WebFormNode: BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Runs the checks in a fixed order and stops at the first error, but only collects
        // warnings. So layout and multirow warnings are reported before any wizard error ends the
        // run. For example, a form with two wizard main nodes and no WizardMainPanel still fails
        // at the node count check, because that check comes before the WizardMainPanel test.
        protected override bool InternalValidateData(OutputMessages output)
        {
            Jalnora.Architecture.Common.Objects.KBObjectReference refLayout;
            // The reference checked depends on the generator: only the responsive layout generator
            // reads ResponsiveLayoutObject, and every other generator value falls back to
            // LayoutObject.
            if (this.WebFormGenerator == WebFormGenerators_Enum.RESPONSIVE_LAYOUT)
                refLayout = this.ResponsiveLayoutObject;
            else
                refLayout = this.LayoutObject;
            Jalnora.Architecture.Common.Objects.KBObjectReference masterpageReference = refLayout;
            // With no layout set there is nothing to check here, and the method moves straight on
            // to the multirow test.
            if (masterpageReference != null)
            {
                Jalnora.Architecture.Common.Objects.KBObject masterpage = (Jalnora.Architecture.Common.Objects.KBObject)masterpageReference.Get();
                // A reference whose object can no longer be fetched is skipped without a message.
                if (masterpage != null)
                {
                    // The object must first be flagged as a layout, and only then is its layout
                    // type compared, so a non-layout gets one warning, not two.
                    if (((Jalnora.Common.Properties.PropertiesObject)masterpage).GetPropertyValue<bool>(PropertiesConstants.IsLayout) == false)
                    {
                        output.Add(new OutputError(string.Format(Resources.UnsupportedLayoutNotaLayout, masterpage), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolsdocs.example/servlet/hwikibypageid?20802", Resources.WiKi_FollowTheLink)));
                    }
                    else if (((Jalnora.Common.Properties.PropertiesObject)masterpage).GetPropertyValue<Constants.LayoutType_Enum>("LanviRa_LayoutType") != Constants.LayoutType_Enum.ResponsiveAutoLayout)
                    {
                        // A real layout of any type other than responsive auto layout also gets a
                        // warning; both layout warnings point the designer at this node and carry
                        // a help link.
                        output.Add(new OutputError(string.Format(Resources.UnsupportedLayoutType, masterpage), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolsdocs.example/servlet/hwikibypageid?20802", Resources.WiKi_FollowTheLink)));
                    }
                }
            }
            // The deprecated multirow setting is still accepted and only adds a warning.
            if (this.UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Resources.DeprecatedMultirowLogicWarning, MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolsdocs.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }
            // More than one wizard main node in one form is a hard error that ends validation. It
            // is checked before the WizardMainPanel test, so it applies to every form.
            if (this.GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(Resources.MultipleWizardMainObjectDetected, MessageLevel.Error));
                return false;
            }
            // Without a WizardMainPanel the form is not treated as a wizard step, so the remaining
            // wizard checks do not apply and the result is true.
            if (this.WizardMainPanel == null)
                return true;
            // A form that names a main panel must itself hold a wizard step node; the check runs
            // on the part's UDM clone taken as a WebFormNode.
            if (!HasWizardStepNode(this.Part.UDMClone as WebFormNode))
            {
                // The error carries no designer position, so it points at the object as a whole.
                output.Add(new OutputError(Resources.WizardStepNotFound, MessageLevel.Error));
                return false;
            }
            // The messages for broken references are added inside ValidateWizardReferences; here
            // only its result decides whether to go on.
            if (!this.ValidateWizardReferences(output))
                return false;
            // The parm rule check applies only to a form that IsInsideWizard reports as placed
            // inside a wizard; any other step form passes at this point.
            if (!this.IsInsideWizard())
                return true;
            return ValidateParmRuleInsideSlot(output);
        }

        // Fails when the owning web panel's rules source holds a parm rule.
        // BasicParser.GetAllLines is asked for the text that opens with "parm(" and closes with
        // ";". A null result counts as no such rule and passes. Any other result adds one error
        // with a help link and returns false.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            // Reads the rules text of the web panel that owns this designer part.
            string code = (this.Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel).Rules.Source;
            if (new BasicParser(code).GetAllLines(new string[] { "parm(" }, new string[] { ";" }, 0, true) == null)
                return true;
            // The error names the owning object so it can be found in the list; unlike the layout
            // warnings it has no designer position.
            output.Add(new OutputError(string.Format(Resources.SlotRuleIncompleteInWebForm, this.Part.KBObject), MessageLevel.Error, new UrlPosition("http://wiki.toolsdocs.example/servlet/wiki?21515", Resources.WiKi_FollowTheLink)));
            return false;
        }

        // Follows WizardMainPanel to the main wizard page and checks that the link works in both
        // directions. It returns false only when the main page is missing, has no designer part or
        // has no wizard main node. A main node that does not list this page gives warnings and still returns
        // true.
        private bool ValidateWizardReferences(OutputMessages output)
        {
            // WizardMainPanel is non-null here because the caller returns earlier when it is null.
            // Get may still give null if the referenced object is gone, which is reported as an
            // invalid property.
            Jalnora.Genexus.Common.Objects.WebPanel wizardMainPart = ((Jalnora.Genexus.Common.Objects.WebPanel)(this.WizardMainPanel.Get<Jalnora.Genexus.Common.Objects.WebPanel>()));
            // A null here means the referenced main panel could not be loaded. The error names the
            // property and this object, and validation stops.
            if (wizardMainPart == null)
            {
                output.Add(new OutputError(string.Format(Resources.WizardMainPanelPropertyInvalid, this.WizardMainPanel, "WizardMainPanel", this.Part.KBObject), MessageLevel.Error));
                return false;
            }
            // The main panel must be built with this designer, because without a FormDesignerPart
            // it has no node tree that could hold a wizard main node.
            Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart wizardMainPanelNode = wizardMainPart.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            if (wizardMainPanelNode == null)
            {
                // Two errors are added. One is placed on this node's WizardMainPanel property so
                // the designer can point to it. The other is a general invalid-property message
                // naming both objects.
                output.Add(new OutputError(string.Format(Resources.WizardMainAsComponent, this.Part.KBObject, wizardMainPart), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                output.Add(new OutputError(string.Format(Resources.WizardMainPanelPropertyInvalid, wizardMainPart, "WizardMainPanel", this.Part.KBObject), MessageLevel.Error));
                return false;
            }

            // If the main panel's UDM clone is not a WebFormNode, the reverse check is skipped and
            // the method falls through to return true.
            WebFormNode wizardMainWebForm = wizardMainPanelNode.UDMClone as WebFormNode;
            if (wizardMainWebForm != null)
            {
                WizardMainNode wizardMainNode = wizardMainWebForm.GetWizardMainNode();
                // The main panel exists and is designed here but has no wizard main node, so it
                // cannot drive this step. The same pair of messages as above is added as errors
                // and the result is false.
                if (wizardMainNode == null)
                {
                    output.Add(new OutputError(string.Format(Resources.WizardMainNotReferencedProperly, this.Part.KBObject, wizardMainPart), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
                    output.Add(new OutputError(string.Format(Resources.WizardMainPanelPropertyInvalid, wizardMainPart, "WizardMainPanel", this.Part.KBObject), MessageLevel.Error));
                    return false;
                }
                // Reverse link check: the main node's related panels must include this web panel.
                // Membership is tested with the KBObject taken as a WebPanel.
                if (!wizardMainNode.GetWizardRelatedPanels().Contains(this.Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel))
                {
                    // A missing reverse link adds the same two messages as warnings rather than
                    // errors, so validation goes on and later checks still run.
                    output.Add(new OutputError(string.Format(Resources.WizardMainNotReferencedProperly, this.Part.KBObject, wizardMainPart), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
                    output.Add(new OutputError(string.Format(Resources.WizardMainPanelPropertyInvalid, wizardMainPart, "WizardMainPanel", this.Part.KBObject), MessageLevel.Warning));
                }
            }
            // Reached when the main panel has a wizard main node, whether or not that node lists
            // this page, or when the main panel's clone is not a WebFormNode.
            return true;
        }
    }
}
