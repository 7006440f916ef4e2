/*
 * Defines the root designer node for a web panel form. The class attributes declare the controls,
 * events and variables the node contributes, and the two methods serve the node's property editor.
 * GetDefaultValue builds starting property values from several sources: designer settings, the
 * sibling property bag, the supported GeneXus version and the parent web panel's rules part.
 * IsVisibleProperty decides which of those properties appear: the two layout properties depend on
 * the WebFormGenerator choice, and the activity-log entries depend on ActivityLogValue. Each
 * method handles only its own fixed list of names and throws WebPanelDesignerException for any
 * other name.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Structures;
using Artech.Udm.Framework.Handlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Structures.DTO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects.Commands;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Path;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Structures.DTO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Utils.Wizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef below pairs a key with a name. For example, key
    // ButtonConfirmYes maps to I_ButtonConfirmYes, and UserWizardConfirm maps to the quoted event
    // name 'U_WizardConfirm'. The names for K2BFilterValuesSDT, K2BFilterValuesSDTItem and
    // MultipleFilterItem carry an {InternalName} placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithName, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithoutName, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Starts, MethodVisibilityType_Enum.EveryWhereLocal, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithName, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.VisibleInAllLevels, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithoutName, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Starts, MethodVisibilityType_Enum.EveryWhereLocal, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Starts, MethodVisibilityType_Enum.EveryWhereLocal, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithoutName, "'ConfirmNo'", true)]
    //Variables
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.EveryWhereLocal, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.EveryWhereLocal, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.EveryWhereLocal, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.EveryWhereLocal, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.EveryWhereLocal, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.VisibleInAllLevels, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.EveryWhereLocal, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.EveryWhereLocal, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.EveryWhereLocal, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.EveryWhereLocal, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.EveryWhereLocal, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.EveryWhereLocal, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VisibleInAllLevels, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VisibleInAllLevels, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.VisibleInAllLevels, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.VisibleInAllLevels, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.EveryWhereLocal, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VisibleInAllLevels, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.VisibleInAllLevels, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.EveryWhereLocal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VisibleInAllLevels, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.EveryWhereLocal, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.EveryWhereLocal, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.EveryWhereLocal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.EveryWhereLocal, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.EveryWhereLocal, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.EveryWhereLocal, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.EveryWhereLocal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithName, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Starts, MethodVisibilityType_Enum.EveryWhereLocal, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.InAllLevelsWithName, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.EveryWhereLocal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.EveryWhereLocal, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.EveryWhereLocal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.EveryWhereLocal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.EveryWhereLocal, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.EveryWhereLocal, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.EveryWhereLocal, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.EveryWhereLocal, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.EveryWhereLocal, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.EveryWhereLocal, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.EveryWhereLocal, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Supplies the default for one named property and returns true for every name it handles.
        // Because the method is declared with new, it hides the base method rather than overriding
        // it, so a call made through a BaseDesignerRootNode reference still runs the base version.
        public new bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // The names handled here differ from those in IsVisibleProperty. TransactionName,
            // WebFormGenerator and IncludeInMenu have defaults here but no visibility rule there.
            switch (propertyName)
            {
                case "LayoutObject":
                    // Both layout defaults come from the same WebPanelDesignerSettings object; one
                    // setting is read for each property.
                    value = this.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    break;
                case "ResponsiveLayoutObject":
                    value = this.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    break;
                case "TransactionName":
                    // TransactionName starts as a copy of the EntityName value already held in the
                    // same property bag, read as a string.
                    value = properties.GetPropertyValue<string>("EntityName");
                    break;
                case "WebFormGenerator":
                    // The check is against a fixed minimum of 15.1.0. A supported version of
                    // 15.1.0 or higher passes, while a lower one such as 15.0.0 fails and forces
                    // the Patterned generator.
                    bool isSupportedOnThisGXVersion = Genexus.Connectors.VersionsManager.GetSupportedGXVersion() >= Genexus.Connectors.GxVersion.GetVersion(15, 1, 0);
                    // ResponsiveDesign needs both conditions to hold. For example, a parent that
                    // is not a WebPanel gets Patterned even on a newer version.
                    value = this.ParentNode is WebPanel && isSupportedOnThisGXVersion ?
                             WebFormGenerators_Enum.ResponsiveDesign :
                             WebFormGenerators_Enum.Patterned;
                    break;
                case "IncludeInMenu":
                    // This branch assumes the parent node is a WebPanel, because it reads the
                    // parts of that panel.
                    WebPanel webPanel = this.ParentNode as WebPanel;
                    RulesPart rulesPart = webPanel.Parts.Get<RulesPart>();
                    // The default is true only when the panel has no rules part, a null signature
                    // list, or zero signatures. For example, a rules part with one signature
                    // yields false.
                    value = rulesPart == null || rulesPart.Signatures == null || rulesPart.Signatures.Count == 0;
                    break;
                case "ActivityLogValue":
                    // The default is computed from the parent web panel through ActivityLogValue.
                    // The direct return gives the same result as the break cases.
                    value = ActivityLogValue.GetValue((WebPanel)this.ParentNode);
                    return true;
                case "ActivityLogDefaultItems":
                    // The default is the shared DefaultProperties value of
                    // ActivityLogDefaultItems, taken unchanged.
                    value = ActivityLogDefaultItems.DefaultProperties;
                    return true;
                default:
                    // Any property name not listed above ends here, and the exception message is
                    // formatted with the property name and this node's InternalName.
                    throw new WebPanelDesignerException(Constants.UnableToFindPropertyException.Fmt(propertyName, this.InternalName));
            }

            // This is the common exit for the cases that end with break, so all handled names
            // return true.
            return true;
        }

        // Reports whether the named property should be shown. Like GetDefaultValue, it hides the
        // base member with new and rejects unknown names by throwing.
        public new bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // Shows the responsive layout object only when this form node generates
                    // with ResponsiveDesign.
                    return this.WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
                case "LayoutObject":
                    // This is the exact opposite of the ResponsiveLayoutObject case, so exactly
                    // one of the two layout properties is visible at any time.
                    return this.WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign;
                case "WizardMainPanel":
                    // Visibility follows the current value of WizardMainPanel, which is unboxed to
                    // bool. The cast only succeeds if that value is a bool.
                    return (bool)WizardMainPanel.GetCurrentValue(null);
                case "ActivityLogValue":
                    // The activity-log value is read from the supplied property bag and passed to
                    // ActivityLogItems.GetCurrentValue, whose result decides visibility.
                    return ActivityLogItems.GetCurrentValue(ActivityLogValue.GetValue(propertyBag));
                case "ActivityLogDefaultItems":
                    // The default items are shown only once ActivityLogValue holds a value.
                    return ActivityLogValue.HasValue;
                case "ActivityLogItems":
                    // ActivityLogItems uses the same rule as ActivityLogDefaultItems, so the two
                    // are always shown or hidden together.
                    return ActivityLogValue.HasValue;
                default:
                    // An unknown name throws here as well, so this switch must list every property
                    // that reaches it.
                    throw new WebPanelDesignerException(Constants.UnableToFindPropertyException.Fmt(propertyName, this.InternalName));
            }
        }
    }
}
