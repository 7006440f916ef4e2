/*
 * Describes a web panel's root designer node and how its properties are defaulted and shown. The
 * class attributes declare, by name, the controls, variables, events and procedures the node
 * contributes to generation. Two properties keep their values in the node's property bag.
 * GetDefaultValue builds default values from several sources: the designer part's
 * WebPanelDesignerSettings, the knowledge base layout mode, the pattern instance's properties
 * object, or the incoming property bag. IsVisibleProperty decides which of those properties the
 * designer shows. Both methods throw WebPanelDesignerException for any name they do not handle, so
 * only listed names may be sent to them.
 */
using LanviRa.Resources;
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Diagnostics;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Walker;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties.Nodes;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects.Commands;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework.Commands;
using System.Xml.Serialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.Genexus.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Framework;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Collections.Internal;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using System.Drawing.Design;
using Jalnora.Genexus.Common.Intellisense;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Core.UI;
using Jalnora.Architecture.Common.Collections.Generic;
using Jalnora.SELDAZO.Common.ActivityLog;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Utils.UI.Json;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebPanelTablesCleaner;
using Jalnora.SELDAZO.Common.Helpers.ContextualHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.UserControlProperties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Runtime.InteropServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.InteroperabilityLayout;
using LanviRa.Resources.Synergy.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Designer.Properties;
using Jalnora.Genexus.Common.Parts.Rules;
using LanviRa.Utils.UI.ExtensionMethods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under "WebForm" with the WebPanel icon from the Icons resources, hides
    // its internal name, and builds its caption from the Title property. Each ControlDef,
    // VariableDef and MethodDef that follows pairs a logical name with a kind, a visibility and a
    // target name. Some target names, such as "MultipleFilterItem_{InternalName}", carry an
    // {InternalName} placeholder. Entries like "Session" and "Guid" give only a name, with no
    // visibility or target.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "LineSeparatorUserControl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_Section", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "K2BT_ModalWindow", true)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "HttpRequest", false)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "TrnContextAtt", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "MultiRowCurrentIndex", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ModalWindowOrigin", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridStateFilterValue", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "PopOverSelectedUrl", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ModalEventReturnValues", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "WizardItemIndex", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "WizardStepCompleted", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "ActivityList", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("Session")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ConfirmMessage", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ColumnTitle", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridColumns", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "AttributeName", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "SavedGridView", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridConfiguration", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "GridColumnSelectedByDefault", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC_VARIABLE, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE_VARIABLE, "LineSeparatorControlsListItem", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "PopOver_UC.ActivateComponent", true)]  
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "PopOver_UC.ClearComponent", true)]  
   
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.USER, "'U_WizardConfirm'", true)]

    [MethodDef("StartPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.USER, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.USER, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.USER, "'U_RefreshPage'", false)]


    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GLOBAL, "Start", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Properties
        // Holds the configured activity log entries. Its visibility is tied to "ActivityLogValue"
        // through the resolver attribute, and IsVisibleProperty also shows it only while activity
        // logging is enabled.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            // The bag key "ActivityLogItems" must match the case label in IsVisibleProperty, or a
            // visibility query for this property reaches the throw.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        // Unlike ActivityLogItems, this value is not read or written through
        // GetPropertyValue/SetPropertyValue. The static
        // ActivityLogItemsCollection.ActivityLogClass accessor works on this node's Properties
        // bag, so that accessor owns the storage key.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return ActivityLogItemsCollection.ActivityLogClass.GetValue(Properties); }
            set { ActivityLogItemsCollection.ActivityLogClass.SetValue(Properties, value); }
        }


        #endregion

        #region INodeGetDefaultValue Members

        // Each handled name sets value and returns true, and nothing returns false. An unhandled
        // name falls out of the switch and throws, so the out value is never left unset on a
        // normal return.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    {
                        // Part is cast directly to FormDesignerPart, so this case,
                        // ResponsiveLayoutObject and SetMasterPage all need that part type, or the
                        // cast throws InvalidCastException. The settings are read again on every
                        // call, so the default follows the current settings.
                        var webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelSettings.LayoutObject;
                        return true;
                    }
                case "ResponsiveLayoutObject":
                    {
                        var webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = webPanelSettings.ResponsiveLayoutObject;
                        return true;
                    }
                case "WebFormGenerator":
                    {
                        // The default generator follows the knowledge base layout mode. When
                        // UsesAbstractLayout returns true the default is AbstractWebForm,
                        // otherwise WebForm. This choice also decides which of LayoutObject and
                        // ResponsiveLayoutObject IsVisibleProperty shows.
                        bool useAbstractWebForm = KBHelper.UsesAbstractLayout(Part.KB);
                        value = useAbstractWebForm ? WebFormGenerators_Enum.AbstractWebForm : WebFormGenerators_Enum.WebForm;
                        return true;
                    }
                case "ActivityLogDefaultItems":
                    {
                        // Starts with no default activity log items; a fixed empty instance is
                        // returned instead of a new collection.
                        value = ActivityLogDefaultItems.Empty;
                        return true;
                    }
                case "ActivityLogValue":
                    {
                        // Takes the default from the pattern instance's properties object, reached
                        // by treating Part as a PropertiesDataSource, and not from the incoming
                        // bag.
                        value = ActivityLogValue.GetValue(((PropertiesDataSource)Part).GetPropertiesObject());
                        return true;
                    }
                case "IncludeInMenu":
                    {
                        // The properties object is expected to be a WebPanel; its rules decide
                        // whether the panel goes into the menu by default.
                        var patternInstance = ((PropertiesDataSource)Part).GetPropertiesObject() as WebPanel;

                        // True when there are no rules, no signature list, or an empty one. For
                        // example, a panel with one signature defaults to false, and a panel
                        // without rules defaults to true.
                        value = patternInstance.Rules == null || patternInstance.Rules.Signatures == null || patternInstance.Rules.Signatures.Count == 0;

                        return true;
                    }
                case "SetMasterPage":
                    {
                        var webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        // Copies the master page flag from the designer settings, as the
                        // LayoutObject case does.
                        value = webPanelSettings.SetMasterPage;
                        return true;
                    }
                case "TransactionName":
                    {                        
                        // Unlike the other cases, this reads from the properties bag passed in and
                        // not from Part. The transaction name therefore defaults to whatever
                        // "EntityName" holds in that same bag.
                        value = properties.GetPropertyValue<string>("EntityName");
                        return true;
                    }
                default:
                    // Leaving the switch here reaches the throw below, so adding a property that
                    // needs a default means adding a case.
                    break;
            }

            // The message names both the unrecognized property and this node's FullName, which
            // identifies which node received the bad name.
            throw new WebPanelDesignerException(string.Format(CommonResources.PropertyNotRecognizedException, propertyName, this.FullName));
        }
        #endregion

        #region INodeIsVisibleProperty Members

        // Works like GetDefaultValue: every handled name returns a bool directly, and any other
        // name throws instead of defaulting to visible or hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ActivityLogValue":
                    {
                        // Reads the supported activity log properties parameter from the bag as a
                        // JSON string and turns it into a bool. The ActivityLogValue property only
                        // appears when that parameter says activity log is supported.
                        return ActivityLogValue.JsonStringToBoolean(propertyBag.GetPropertyValue<string>(PatternNodeConsts.SUPPORTED_ACTIVITY_LOG_PROPERTIES_PARM));
                    }
                case "ResponsiveLayoutObject":
                    {
                        // Reads WebFormGenerator from the part's root node, which is cast with as,
                        // and not from this instance. For a given generator value exactly one of
                        // ResponsiveLayoutObject and LayoutObject is visible: AbstractWebForm
                        // shows the responsive one, and any other value shows LayoutObject.
                        return (((FormDesignerPart)Part).RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
                    }
                case "LayoutObject":
                    {
                        // This is the mirror of the ResponsiveLayoutObject test. Changing one
                        // condition without the other would show both layout properties or
                        // neither.
                        return (((FormDesignerPart)Part).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;
                    }
                case "ActivityLogDefaultItems":
                    {
                        // The default items and the items list share the same test,
                        // ActivityLogHelper.IsEnabled over ActivityLogValue. Toggling the activity
                        // log value shows or hides both together.
                        return ActivityLogHelper.IsEnabled(ActivityLogValue);
                    }
                case "ActivityLogItems":
                    {
                        // Must stay in step with the ActivityLogDefaultItems case, so the default
                        // items and the configured items are never shown separately.
                        return ActivityLogHelper.IsEnabled(ActivityLogValue);
                    }
                case "WizardMainPanel":
                    {
                        // Visible only while no wizard main panel is assigned. Once
                        // WizardMainPanel is set, the property is hidden from the designer.
                        return WizardMainPanel == null;
                    }
                default: break;
            }
            // Any property name not listed above ends here with the same formatted message used by
            // GetDefaultValue.
            throw new WebPanelDesignerException(string.Format(CommonResources.PropertyNotRecognizedException, propertyName, this.FullName));
        }
        #endregion
    }
}
