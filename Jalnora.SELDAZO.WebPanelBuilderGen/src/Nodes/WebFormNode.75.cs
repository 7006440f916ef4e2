/*
 * Supplies the root node of a web panel designer. It declares, through attributes, the controls,
 * methods and variables the node works with. It also decides two things for the property grid: the
 * default value of certain properties and whether a property is shown. Both GetDefaultValue and
 * IsVisibleProperty switch on the property name. Both throw a WebPanelDesignerException for any
 * name they do not handle, so every property routed to them must appear in their switch. Some
 * answers depend on others: layout visibility follows the WebFormGenerator value, and the
 * activity-log item rows follow ActivityLogValue.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using LanviRa.Resources; // icons
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects; // for WebPanel
using Artech.Common.Framework;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Architecture.UI.Framework.Attributes;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynControls;
using Artech.Genexus.Common.Entities;
using LanviRa.Utils;
using Artech.Core.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutObjects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using FoundationHelper = Jalnora.SELDAZO.WebPanelBuilderGen.FoundationHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Attributes;
using Jalnora.SELDAZO.Commons.Services.Localization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list registers this node type as "WebForm", with Title as its caption
    // property. It also declares named controls, methods and variables, each mapped to a target
    // name such as "PopOver_UC" or "'U_StartPage'". Some variable targets contain the placeholder
    // "{InternalName}", for example "K2BFilterValuesSDT_{InternalName}". Keep the first argument
    // of each entry unique within its kind, because other code refers to entries by that name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Java, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Proposed, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Proposed, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Proposed, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Proposed, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Proposed, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Proposed, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Proposed, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Proposed, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.System, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.System, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Datasource, MethodVisibilityType_Enum.Internal, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl", true)]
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
        LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {
        // Fills in the default for a property that has no explicit value, returning it through the
        // out parameter. Every handled case returns true, so a false result is never produced; an
        // unhandled name ends in the exception at the bottom.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ActivityLogValue":
                    // The default is not stored on the node. It is read from the owning KB object,
                    // which is used as a property bag, through the shared ActivityLogValue
                    // property definition.
                    value = ((Property<ActivityLogValue>)LanviRa.Utils.Properties.PropertyAsActivityLogValue).GetValue((IPropertyBag)Part.KBObject);
                    return true;
                case "IncludeInMenu":
                    // Part.KBObject is expected to be a WebPanel here, because the next line
                    // dereferences model without a null check.
                    WebPanel model = Part.KBObject as WebPanel;
                    // The panel is offered for the menu only when it declares no parameters. For
                    // example, a panel whose Rules hold zero signatures gets true, while a panel
                    // with one parm signature gets false. A null Rules or a null Signatures
                    // collection is treated the same as zero.
                    value = model.Rules == null || model.Rules.Signatures == null || model.Rules.Signatures.Count == 0;
                    return true;
                case "TransactionName":
                    // The transaction name defaults to whatever EntityName holds in the same
                    // property bag, so it tracks that property until set explicitly.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "LayoutObject":
                    // Both layout defaults come from the WebPanelDesignerSettings of the designer
                    // part. This requires Part to be a FormDesignerPart, or the cast throws.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    return true;
                case "ResponsiveLayoutObject":
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    return true;
                case "ActivityLogDefaultItems":
                    // Custom activity-log items start empty; ActivityLogDefaultItems.None means no
                    // predefined items are selected.
                    value = LanviRa.Utils.ActivityLogDefaultItems.None;
                    return true;
                case "WebFormGenerator":
                    // The generator default mirrors the environment: if the base helper reports an
                    // ASP.NET generator on .NET Framework, DotNetFramework is chosen; in every
                    // other case, Java is chosen.
                    bool flag = BaseDesignerRootNode.IsAspNetGeneratorDotNetFramework(this);
                    value = flag ? WebFormGenerators_Enum.DotNetFramework : WebFormGenerators_Enum.Java;
                    return true;
            }
            // Reached only for names not listed above. The message is built from MessageProvider
            // and includes the property name and this node's AttributeId.
            throw new WebPanelDesignerException(string.Format(MessageProvider.ErrorSearchingProperty, propertyName, AttributeId));
        }

        // Tells the property grid whether to show a property. Some answers depend on the current
        // values of other properties, so visibility can change when those values change.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // LayoutObject and ResponsiveLayoutObject are mutually exclusive; exactly one
                    // is visible for any generator value. This check uses "not equal", so any
                    // generator other than DotNetFramework, not just Java, shows LayoutObject. The
                    // generator is read from the part's root node rather than from this instance.
                    return (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.DotNetFramework;
                case "ResponsiveLayoutObject":
                    return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.DotNetFramework;
                case "WizardMainPanel":
                    // The wizard main panel property is shown only once a wizard main panel is
                    // set.
                    return WizardMainPanel != null;
                case "ActivityLogValue":
                    // Activity logging must be enabled at the KB model level, which is looked up
                    // from the supplied property bag. Without it the per-panel value is hidden.
                    return ActivityLogHelper.IsActivityLogEnabled(ActivityLogHelper.GetKBModel(propertyBag));
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both item properties appear only when the current ActivityLogValue is a
                    // custom one. This ties their visibility to the value computed or set for
                    // ActivityLogValue.
                    return ActivityLogHelper.IsCustomActivityLog(ActivityLogValue);
            }

            // Unlike GetDefaultValue, this path loads its format string from the localized
            // resource manager under the key "ErrorSearchingProperty". The string must take the
            // property name and AttributeId as arguments 0 and 1.
            var message = Resources.Localization.LocRM.GetString("ErrorSearchingProperty");

            throw new WebPanelDesignerException(string.Format(message, propertyName, AttributeId));
        }
    }
}
