/*
 * Decides which properties the designer shows for a web form node and checks the node's data
 * before use. Property visibility is worked out from the node's own state: its generator choice,
 * its activity-log flag, the property bag type and whether a wizard main panel is set. Validation
 * reads the same generator choice to pick which layout reference to inspect, then adds warnings to
 * the shared output. It then runs the wizard checks in a fixed order and stops at the first error.
 * The slot check runs last and only for a node inside a wizard.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils.Constants;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // The attributes register the node as "WebForm" under "WebPanel", with its caption taken from
    // the Title property and its internal name hidden. They also declare the hidden controls, the
    // variables and the events or API methods the node brings. Names holding {InternalName}, such
    // as the filter values variables, carry a placeholder, so that each node's copy gets a
    // distinct name.
    [NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.AttributesOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.AttributesOnly, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.AttributesOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.AttributesOnly, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.AttributesOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AttributesOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.AttributesOnly, "ModalWindowOrigin", true)]
    [MethodDef("Start", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.AttributesOnly, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.AttributesOnly, "ModalEventReturnValues", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.ControlPart_UC, ControlVisibilityType_Enum.HiddenVisibility, "K2BT_ConfirmDialog", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.API, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.API, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.API, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.API, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.API, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.API, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.AttributesOnly, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.AttributesOnly, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.AttributesOnly, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.AttributesOnly, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ReferenceOnly, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.AttributesOnly, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.AttributesOnly, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.AttributesOnly, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.AttributesOnly, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.AttributesOnly, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReferenceOnly, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.AttributesOnly, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.AttributesOnly, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.AttributesOnly, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.AttributesOnly, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.AttributesOnly, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AttributesOnly, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReferenceOnly, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.AttributesOnly, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AttributesOnly, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.AttributesOnly, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReferenceOnly, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AttributesOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReferenceOnly, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ReferenceOnly, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AttributesOnly, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.AttributesOnly, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ReferenceOnly, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.AttributesOnly, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.AttributesOnly, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReferenceOnly, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.AttributesOnly, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.AttributesOnly, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.AttributesOnly, "GridConfiguration", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {


        #region IProperties Overrides
// Answers, for one property name, whether the designer should show it. Any name not handled by the
// switch throws instead of returning false, so a new visible property must get a case here, or
// asking about it fails at run time.
[MethodImpl(MethodImplOptions.NoInlining)]
public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Both activity log list properties follow the ActivityLogValue flag, so they are
                // shown only while activity logging is turned on for this node.
                case "ActivityLogItems":
                    return ActivityLogValue;
                case "ActivityLogDefaultItems":
                    return ActivityLogValue;
                // The flag itself is shown only when the bag is a WebFormNodePropertyBag; for any
                // other bag type this returns false.
                case "ActivityLogValue":
                    return propertyBag is WebFormNodePropertyBag;
                case "LayoutObject":
                    // Visibility follows this node's own generator, as validation does. Exactly one
                    // of LayoutObject and ResponsiveLayoutObject is shown, depending on whether
                    // this node uses the Abstract generator.
                    return (WebFormGenerator != WebFormGenerators_Enum.Abstract);
                case "ResponsiveLayoutObject":
                    return (WebFormGenerator == WebFormGenerators_Enum.Abstract);
                // The wizard main panel property appears only once it already holds a value, so a
                // null reference is never shown in the designer.
                case "WizardMainPanel":
                    return (WizardMainPanel != null);
            }
            // Reached for every name not listed above; the message names both the property and
            // this node's type.
            throw new WebPanelDesignerException(string.Format(Messages.PropertyNotFound, propertyName, this.Type.ToString()));
        }




        // Adds warnings for the layout reference and the deprecated multirow setting, and these
        // never stop validation. The wizard checks that follow return false at the first error.
        // Example: with two wizard nodes and a non-layout object referenced, the output holds one
        // warning and one error, and the result is false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            
            KBObjectReference parmRulesPgmKBObjectReference;
            KBObject parmRulesPgmKBObject;

            // The layout checked depends on the generator, as in IsVisibleProperty: Abstract uses
            // ResponsiveLayoutObject and any other generator uses LayoutObject. The unused
            // reference is ignored even when it is set.
            if(WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                parmRulesPgmKBObjectReference = ResponsiveLayoutObject;
            }
            else
            {
                parmRulesPgmKBObjectReference = LayoutObject;
            }
            // A missing reference, or one that does not resolve in the model, skips the layout
            // checks with no message.
            if (parmRulesPgmKBObjectReference != null)
            {
                parmRulesPgmKBObject = parmRulesPgmKBObjectReference.GetKBObject(Model);
                if (parmRulesPgmKBObject != null)
                {
                    // The resolved object is cast to PropertiesObject to read the layout flag. A
                    // layout passes only when its LanviRa_LayoutType is Master; any other layout
                    // type gets the "parameter rules not supported" warning.
                    if (((PropertiesObject)parmRulesPgmKBObject).GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout))
                    {
                        if (((PropertiesObject)parmRulesPgmKBObject).GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Master)
                        {
                            output.Add(new OutputError(string.Format(Messages.ParameterRulesNotSupportedInLayou, parmRulesPgmKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/tools/servlet/hwikibypageid?20802", ResHelper.LinkToWikiPage)));
                        }
                    }
                    else
                    {
                        // The referenced object is not a layout at all, so it gets a different
                        // warning, naming the object. Like the other warnings, it carries a
                        // designer position and a help link.
                        output.Add(new OutputError(string.Format(Messages.ParameterRulesObjectIsNotLayout, parmRulesPgmKBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/tools/servlet/hwikibypageid?20802", ResHelper.LinkToWikiPage)));
                    }
                }
            }
            // A warning, not an error, so nodes that still use the deprecated multirow logic keep
            // passing validation.
            if (UseDeprecatedMultirowLogic)
            {
                output.Add(new OutputError(Messages.UsingIsLevelIndependent, MessageLevel.Warning, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/tools/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
            }
            // More than one wizard node makes the whole node invalid. This check runs before the
            // WizardMainPanel test, so it applies even to nodes with no wizard main panel.
            if (GetWizardNodesQuantity() > 1)
            {
                output.Add(new OutputError(Messages.CantAddMoreThanOneWizardNode, MessageLevel.Error));
                return false;
            }
            // Without a wizard main panel, none of the later wizard checks apply, and the result
            // depends only on the wizard count above.
            if ( WizardMainPanel == null)
            {
                return true;
            }
            // A node with a wizard main panel must sit directly under a wizard web form node. A
            // parent of any other type becomes null through the "as" cast, and IsWizardNode is
            // then asked about null.
            if (!IsWizardNode(this.GetParent() as WebFormNode))
            {
                output.Add(new OutputError(Messages.WizardMainPanelRequiresWizardParent, MessageLevel.Error));
                return false;
            }
            // ValidateWizardReferences adds its own messages to the output; a failure here just
            // passes false up.
            if (!ValidateWizardReferences(output))
            {
                return false;
            }
            // The slot rule is only enforced for nodes inside a wizard. Otherwise the node is
            // valid at this point.
            if (IsInsideWizard())
            {
                return ValidateParmRuleInsideSlot(output);
            }
            return true;
        }

        // Checks that the web panel hosting this node has slot names for its layout, and returns
        // false with an error when it has none. Inside a wizard the web panel is two levels up, as
        // node → wizard web form → web panel; otherwise it is the direct parent.
        private bool ValidateParmRuleInsideSlot(OutputMessages output)
        {
            string slotNamesForThisLayout;
            // The casts assume that tree shape; a parent of another type makes the cast throw
            // rather than return false.
            if (IsInsideWizard())
            {
                slotNamesForThisLayout = ((WebPanel)((WebFormNode)this.GetParent()).GetParent()).GetSlotNamesForThisLayout();
            }
            else
            {
                slotNamesForThisLayout = ((WebPanel)this.GetParent()).GetSlotNamesForThisLayout();
            }
            // A null slot name string and an empty one are treated the same. Either means the
            // layout offers no slots or sections, and the error names the web panel's extended
            // parent key.
            if (string.IsNullOrEmpty(slotNamesForThisLayout))
            {
                output.Add(new OutputError(string.Format(Messages.NoSlotsOrSectionsInLayout, ((WebPanel)((WebFormNode)this.GetParent()).GetParent()).ExtendedParentKey.ToString()), MessageLevel.Error, new UrlPosition("http://wiki.example/tools/servlet/wiki?21515", ResHelper.LinkToWikiPage)));
                return false;
            }
            return true;
        }
        #endregion

    }
}
