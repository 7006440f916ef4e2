/*
 * Partial definition of the WebForm designer root node: a class-level attribute list, two
 * activity-log properties and the `INodeGetDefaultValue` implementation. `ActivityLogItems` is
 * read from and written to the node's property bag. `ActivityLogClass` passes both reads and
 * writes through the shared `WebFormNodeActivityLogClassProperty.DefaultObject`. `GetDefaultValue`
 * maps a property name to its default. Depending on the name, that default comes from the node's
 * `WebPanelDesignerSettings`, from the edited knowledge-base object, from the caller's property
 * bag, or from a constant. Names it does not handle raise an exception.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Generator.Rules;
using Jalnora.SELDAZO.Common.Handlers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Builder;
using Jalnora.SELDAZO.ObjectDesigner.Builder.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Loader;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Extensions;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Text;
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Variable, control and method definitions for the node. A few name strings embed the
    // `{InternalName}` placeholder, such as `MultipleFilterItem_{InternalName}`, while the rest
    // give fixed names. The trailing bool is true on most entries and false on `HttpRequest`,
    // `TrnContext`, `TrnContextAtt`, `Message` and `Window`. Some entries pass only the key, for
    // example `Session`, `Guid`, `OutFile`, `RefreshPage`, `Start` and `Refresh`. Keys and name
    // strings are plain literals, so a change in either is not checked by the compiler.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'")]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId",VariableVisibilityType_Enum.Protected,"ConfirmationSubId",true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // The visibility resolver names `ActivityLogValue`, a property that has no backing member
        // in this class; its default is produced by `GetDefaultValue` below from the
        // knowledge-base object's activity log setting.
        [Category("K2B Activity Log"), NodePropertyDefinition, Description("Activity log items")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            // The string key must match the property name exactly, because the setter on the next
            // line writes under the same literal and a mismatch would store and read different
            // entries.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        // Unlike `ActivityLogItems`, storage is not keyed here; both accessors pass this node to
        // the property definition's shared `DefaultObject`, so its rules decide what is stored and
        // returned.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return WebFormNodeActivityLogClassProperty.DefaultObject.GetValue(this); }
            set { WebFormNodeActivityLogClassProperty.DefaultObject.SetValue(this, value); }
        }

        #region INodeGetDefaultValue Members

        // Every handled name sets `value` and returns true, and an unhandled name throws after the
        // switch. As a result, this method never returns false, and callers get either a value or
        // an exception. The `properties` argument is read only for `TransactionName`.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // The generator kind depends on `SupportsLua`: when it returns true the default is
                // `Event`, otherwise it is `SBW`.
                case "WebFormGenerator":
                    bool supportsLua = this.SupportsLua();
                    value = supportsLua
                        ? WebFormGenerators_Enum.Event
                        : WebFormGenerators_Enum.SBW;
                    return true;
                // The default is taken from the node's `WebPanelDesignerSettings`, with
                // `Settings.LayoutObject_Default` passed as the fallback default.
                case "LayoutObject":
                    value = this.GetSettingsProperties<WebPanelDesignerSettings>()
                        .WhenNotNull(settings => settings.LayoutObject, defaultValue: Settings.LayoutObject_Default); 
                    return true;
                // Same lookup as `LayoutObject`, but the fallback is an empty string instead of a
                // settings constant.
                case "ResponsiveLayoutObject":
                    value = this.GetSettingsProperties<WebPanelDesignerSettings>()
                        .WhenNotNull(settings => settings.ResponsiveLayoutObject, defaultValue: ""); 
                    return true;
                // The default is read from the knowledge-base object that owns this part, not from
                // the designer settings or the property bag. The `ActivityLogItems` visibility
                // resolver refers to this property name.
                case "ActivityLogValue":
                    value = ActivityLogProperties.Value.GetValue(Part.KBObject);
                    return true;
                // The default is the fixed `Always` member, independent of settings or object
                // state.
                case "ActivityLogDefaultItems":
                    value = ActivityLogDefaultItems.Always;
                    return true;
                // The default is copied from the `EntityName` entry of the caller-supplied
                // property bag, so it follows whatever `EntityName` holds in that bag at the time
                // of the call.
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                // The default is true when the web panel has no rules, no signatures, or an empty
                // signature collection, and false otherwise. For example, a panel with one
                // signature gives a count of 1, so the result is false. The null checks run left
                // to right and stop at the first one that succeeds, so `Signatures` is read only
                // when `Rules` is not null.
                case "IncludeInMenu":
                    WebPanel webPanel = Part.KBObject as WebPanel;
                    value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
                    return true;
                // The setting is stored as text and converted to a bool here. `"selected"` gives
                // true, and so does a null or empty string, which means an unset value counts as
                // selected. Any other text, such as `"unselected"`, gives false.
                case "SetMasterPage":
                    var result = this.GetSettingsProperties<WebPanelDesignerSettings>()
                        .WhenNotNull(settings => settings.SetMasterPage, defaultValue: "selected");
                    value = (result == "selected" || string.IsNullOrEmpty(result));
                    return true;
            }
            // The exception message is built from `Messages.DefaultValueNotFound`, filled with the
            // requested property name and this node's `Name`, so a new defaulted property needs
            // its own case in the switch above.
            throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotFound, propertyName, Name));
        }

        #endregion
    }
}
