/*
 * Supplies the WebForm designer root node with its generated methods, variables and controls,
 * which the attributes declare, and answers two property-bag questions for it. GetDefaultValue
 * supplies a default when a property has no explicit value. IsVisibleProperty decides whether a
 * property is shown. Defaults come from the passed bag, the owning part's designer settings, the
 * referenced web panel's rules, or the root object's properties. Both methods expect Part to be a
 * FormDesignerPart, and both throw WebPanelDesignerException for any property name they do not
 * handle, so every property routed here needs a matching case.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class-level attributes register the node under "WebForm" and list the methods, variables
    // and controls it contributes to the generated object; some variable names carry an
    // {InternalName} placeholder, and the attribute types, not this code, decide how the flag and
    // name arguments are used.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false ,
       CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Start, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Start, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Start, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Start, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Start, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Start, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Start, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Shared, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Shared, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Shared, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Shared, "ActivityListItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Shared, "MultiRowCurrentIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Shared, "InCollection", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Shared, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Shared, "ConfirmationSubId", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [ControlDef("PopOverUserControlName",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public ,"PopOver_Section", true)]
    [ControlDef("ButtonConfirmNo",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner",ControlType_Enum.Control,ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview
        , IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        #region Default properties support
        /// <summary>
        /// Get the default value for a property
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <param name="properties">The property bag</param>
        /// <param name="value">The value of the property if the property is defined</param>
        /// <returns>True if the value of the property is defined</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each handled case assigns value and returns true, so the shown code never returns
            // false; any name without a case skips the switch and reaches the throw below.
            switch (propertyName)
            {
                case "TransactionName":
                    // EntityName is read from the same bag at call time, so this default follows
                    // whatever EntityName holds when the default is requested.
                    value = properties.GetPropertyValue<string>("EntityName"); //default to entity name
                    return true;
                case "WebFormGenerator":
                    // The default generator follows the wizard master page output. When that
                    // output is on, the generator is SELDAZOWizardMasterPage; otherwise it is
                    // Generation. IsVisibleProperty compares against the same enum value, so both
                    // places must change together.
                    value = this.SELDAZOWizardMasterPageOutput() ? WebFormGenerators_Enum.SELDAZOWizardMasterPage : WebFormGenerators_Enum.Generation;
                    // Returning true here tells the caller the default is defined even though it
                    // depends on current state rather than a fixed value.
                    return true;
                case "IncludeInMenu":
                    // Both casts use "as", so if Part is not a FormDesignerPart or its Reference
                    // is not a WebPanel, the next dereference throws NullReferenceException rather
                    // than returning a default.
                    var s = (Part as FormDesignerPart);
                    var wp = (s.Reference) as WebPanel;
                    // The panel goes into the menu by default only when it takes no parameters:
                    // null rules, null signatures or an empty signature list all give true, while
                    // a panel with one signature gives false; the short-circuit order makes each
                    // null check guard the next member access.
                    value = (wp.Rules == null || wp.Rules.Signatures == null || wp.Rules.Signatures.Count == 0);
                    return true;
                case "LayoutObject":
					// The default comes from the part's WebPanelDesignerSettings, so changing that
					// setting changes the default for every form that has not overridden it.
					value = ((this.Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).LayoutObject;
					return true;
                case "ResponsiveLayoutObject":
					// This is the same settings source as LayoutObject; IsVisibleProperty shows
					// exactly one of the two, depending on the layout type.
					value = ((this.Part as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).ResponsiveLayoutObject;
					return true;
                case "ActivityLogDefaultItems":
                    // The default is the fixed AuditCommandsCalled item, regardless of the panel's
                    // state.
                    value = ActivityLogDefaultItems.AuditCommandsCalled;
                    return true;
                case "ActivityLogValue":
                    // This reads the ACTIVITY_LOG property of the object the root node designs,
                    // not the passed bag, so the default mirrors the object-level setting.
                    value = ((FormDesignerPart)Part).Root.Reference.Properties.GetPropertyValue<string>(GXProperties.ACTIVITY_LOG);
                    return true;
            }
            // The message is formatted with the unhandled property name and the root object's
            // name, which identifies both the property and the panel in the error.
            throw new WebPanelDesignerException(String.Format(MessagesWPB.GetDefaultValue_UnExpected, propertyName, ((FormDesignerPart)Part).Root.Reference.Name));
        }

        // Returns whether the named property should be shown; the shown cases decide from node
        // state only, through the root node's layout type, WizardMainPanel and ActivityLogValue.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // The layout type is taken from the root WebFormNode of the part, not from
                    // this instance, so the answer stays consistent for any node sharing the part.
                    return (((this.Part as FormDesignerPart).Root as WebFormNode).Get_Layout_Type() != WebFormGenerators_Enum.SELDAZOWizardMasterPage);
                case "ResponsiveLayoutObject":
                    // This test is the exact complement of the LayoutObject case, because Equals
                    // on an enum matches "=="; for example, with SELDAZOWizardMasterPage only
                    // ResponsiveLayoutObject is visible, and with Generation only LayoutObject is.
                    return (((this.Part as FormDesignerPart).Root as WebFormNode).Get_Layout_Type().Equals(WebFormGenerators_Enum.SELDAZOWizardMasterPage));
                case "WizardMainPanel":
                    // WizardMainPanel is shown only once it already holds a value, so an unset
                    // panel never appears.
                    return (WizardMainPanel != null);
                case "ActivityLogDefaultItems":
                    // ActivityLogDefaultItems, ActivityLogValue and ActivityLogItems all share
                    // this one test, so the three appear or disappear together.
                    return string.IsNullOrEmpty(ActivityLogValue);
                case "ActivityLogValue":
                    // ActivityLogValue itself follows the same rule: once it holds any non-empty
                    // text, for example "x", this case and both neighbouring cases return false.
                    return string.IsNullOrEmpty(ActivityLogValue);
                case "ActivityLogItems":
                    // An empty string counts the same as null here, so clearing ActivityLogValue
                    // makes all three activity-log properties visible again.
                    return string.IsNullOrEmpty(ActivityLogValue);
            }
            // A new property routed to both methods needs a case in each switch; otherwise this
            // throw runs even if GetDefaultValue handles the name.
            throw new WebPanelDesignerException(String.Format(MessagesWPB.IsVisibleProperty_UnExpected, propertyName, ((FormDesignerPart)Part).Root.Reference.Name));
        }
        #endregion
    }
}
