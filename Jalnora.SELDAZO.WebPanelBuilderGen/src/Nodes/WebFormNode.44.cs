/*
 * Declares, through attributes, the variables, controls, subroutines and events that the WebForm
 * designer root node contributes, and gives that node its activity log properties plus two lookups
 * keyed by property name: one that supplies a default value and one that decides whether a
 * property is shown. Both lookups switch on a string and throw WebPanelDesignerException for any
 * name they do not list, so a property routed through them needs a case in each. Defaults taken
 * from designer settings read them through
 * _WebFormNode.GetSettingsProperties<WebPanelDesignerSettings>(). The WebFormGenerator value
 * drives both the WebFormGenerator default and which of LayoutObject and ResponsiveLayoutObject is
 * visible.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
//
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Threading;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Navigator;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Items;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WTIntegration;
using Artech.Architecture.UI.Framework.ControlTable;
using Artech.Architecture.UI.Framework.Helpers.Messages;
using Artech.Architecture.UI.Framework.Smartdevices;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Architecture.UI.Framework.Services.Reorganization;
using Artech.Architecture.UI.Framework.Helpers.Shortcut;
using Artech.Architecture.UI.Framework.Help;
using Artech.Core.UI.VersionControl.Common;
using Artech.Core.UI.VersionControl.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.BusinessEntities;
using Artech.Core.UI.VersionControl;
using Artech.Core.UI.VersionControl.Commands;
using Microsoft;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Enus;
using Jalnora.SELDAZO.ObjectDesigner.Events.Enus;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Methods;
using Jalnora.SELDAZO.ObjectDesigner.Methods.Enus;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Preview;
using Jalnora.SELDAZO.ObjectDesigner.Texts;
using Jalnora.SELDAZO.ObjectDesigner.Texts.Texts_resources;
using Jalnora.SELDAZO.ObjectDesigner.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Reorganization;
using Jalnora.SELDAZO.ObjectDesigner.Sdts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Texts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.IT;
using Artech.Architecture.Common.Attributes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.DataSourceTab;
using Jalnora.SELDAZO.WebPanelBuilderGen.Texts.Texts_resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.WCValidations;
using Jalnora.SELDAZO.Common.Reorganization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Reorganization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.SdtItem;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Sdtitem;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.BCProp;
using Jalnora.SELDAZO.ObjectDesigner.EnaBlkProp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RulesEditor;
using Jalnora.SELDAZO.ObjectDesigner.RulesEditor;
using Artech.Core.UI.RulesEditor.Design;
using Artech.Core.UI.RulesCSharpEditor;
using Microsoft.CSharp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ColGrConfig;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataAppState;
using Artech.Common.Helpers.Print;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Responsive;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    using System;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Artech.Architecture.Common.Helpers;
    using Artech.Common.Helpers.Errors;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common.Parts.Program;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Errors.Enus;
    using Jalnora.SELDAZO.ObjectDesigner.Methods.Default;
    using Jalnora.SELDAZO.ObjectDesigner.Reorganization;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Errors.Enus;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.SdtItem;
    using Jalnora.SELDAZO.ObjectDesigner.Nodes.Sdtitem;
    using LanviRa.Utils.UI;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Artech.Common;
    using Artech.Common.Collections.Extensions;
    using Jalnora.SELDAZO.ObjectDesigner.DataSourceTab;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Texts;
    using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
    using Jalnora.SELDAZO.Common;
    using Microsoft.Win32;
    using LanviRa.Utils;
    using Artech.Architecture.Common.Attributes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Texts.Default;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Texts.Texts_resources;
    using Jalnora.SELDAZO.ObjectDesigner.Texts;
    using Artech.Core.UI.Framework;
    using Jalnora.SELDAZO.ObjectDesigner.Methods.Enus;
    using Jalnora.SELDAZO.ObjectDesigner.Commands.Enus;
    using Jalnora.SELDAZO.ObjectDesigner.Texts.Texts_resources;
    using System.Xml.Serialization;
    using Artech.Common.Helpers.IO;
    using Artech.Common.Helpers.Threading;
    using Artech.Architecture.Common.Events;
    using Artech.Common.Framework.Commands;
    using Artech.Architecture.Common.Events.Enus;
    using Artech.Common.Properties.Enus;
    using Jalnora.SELDAZO.ObjectDesigner.Nodes;
    using Artech.Common.Helpers.Print;
    using Artech.Genexus.Common.Parts.WebForm;
    using Artech.Architecture.UI.Framework.Services;
    using Jalnora.SELDAZO.ObjectDesigner.Sdts;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception.Enus;
    using Jalnora.SELDAZO.WebPanelBuilderGen.IT;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using LanviRa.Resources;
    using System.Windows.Forms;
    using Jalnora.SELDAZO.WebPanelBuilderGen.SdtItem.SdtActivityLog;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.CSharp;
    using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
    using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
    using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

    // The attribute block lists by name what this node adds: variables with Local or General
    // visibility, render-only controls that all have General visibility, server subroutines whose
    // target names are quoted strings such as 'U_OpenPage', and events bound to control or global
    // event names such as PopOver_UC.ActivityLogEvent-style Control.Event strings. A few variable
    // names, such as MultipleFilterItem_{InternalName}, carry an {InternalName} token where the
    // others are fixed. The last five VariableDef entries give only a name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = ("Title"))]
    // Variables
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.General, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.General, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.General, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.General, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.General, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.General, "ActivityListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.General, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.General, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]

    // Controls
    [ControlDef("PopOverSection", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "PopOver_Section", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "PopOver_UC", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.RenderOnlyControl, ControlVisibilityType_Enum.General, "LineSeparatorUserControl", true)]

    // Methods
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Server, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "'ConfirmYes'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Client, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Void, "Refresh", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Activity log item list, stored in the node property bag under the key
        // "ActivityLogItems". The visible resolver names ActivityLogValue, and IsVisibleProperty's
        // "ActivityLogItems" case also returns ActivityLogValue, so the list is shown only while
        // that flag is true.
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            // The getter and the setter must use the same key string, or reads and writes would go
            // to different bag entries.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }
        // Unlike ActivityLogItems, this value does not go through a string key. It is read and
        // written through the _ActivityLogClass descriptor against Properties, and its behaviour
        // comes from WebFormNodeActivityLogClassProperty.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return (string)_ActivityLogClass.GetValue(Properties); }
            set { _ActivityLogClass.SetValue(Properties, value); }
        }
        // Supplies the default for a named property. Every listed case assigns value and returns
        // true, and any other name throws, so the method never returns false. A new defaulted
        // property needs a case here, or asking for its default raises an exception.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // Collapses the generator to two outcomes. Default stays Default, and every other
                // WebFormGenerators_Enum value becomes WebPanel. For example, a node whose
                // WebFormGenerator is any non-Default member gets WebPanel as the default.
                case "WebFormGenerator": value = 
                    _WebFormNode.WebFormGenerator == WebFormGenerators_Enum.Default ? WebFormGenerators_Enum.Default : WebFormGenerators_Enum.WebPanel;
                    return true;
                case "LayoutObject":
                    // The layout object comes from the designer settings returned by
                    // GetSettingsProperties, not from the property bag passed in.
                    value = WebFormLayoutOptionProperty.GetLayoutObject(_WebFormNode.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>());
                    return true;
                case "SetMasterPage":
                    // Whether the master page is enabled by default is also derived from those
                    // designer settings, through WebFormLayoutOptionProperty.
                    value = WebFormLayoutOptionProperty.GetIfEnableMasterPage(_WebFormNode.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>());
                    return true;
                case "TransactionName":
                    // Reads EntityName from the bag handed to this call, not from _WebFormNode.
                    // The default transaction name therefore follows whatever entity that bag
                    // holds.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ResponsiveLayoutObject":
                    // The responsive counterpart of LayoutObject, taken from the same settings
                    // through KBKeyColumnsBase. IsVisibleProperty shows only one of the two,
                    // depending on the generator.
                    value = WebPanelDesignerSettingsProperty.KBKeyColumnsBase.GetResponsiveObject( _WebFormNode.GetSettingsProperties<WebPanelDesignerSettings>());
                    return true;
                case "IncludeInMenu":
                    // The as-cast result is dereferenced on the next line without a null check, so
                    // this case requires the node's KBObject to be a WebPanel.
                    WebPanel mainWP = _WebFormNode.KBObject as WebPanel;
                    // Included in the menu by default only when the panel declares no rule
                    // signatures. The short-circuit order lets a missing Rules or Signatures count
                    // as none. For example, a panel with one parm signature has Count 1 and yields
                    // false, while a panel with no Rules part yields true.
                    value = mainWP.Rules == null || mainWP.Rules.Signatures == null || mainWP.Rules.Signatures.Count == 0;
                    return true;
                case "ActivityLogValue":
                    // The activity log flag is read from the KB object through
                    // ActivityLogValueProperty.Value, not from the bag passed in.
                    value = ActivityLogValueProperty.Value.GetValue(_WebFormNode.KBObject);
                    return true;
                case "ActivityLogDefaultItems":
                    // The default-items choice is fixed at Transaction, whatever the object is.
                    value = ActivityLogDefaultItems.Transaction;
                    return true;
                    // The exception message is formatted with the requested property name and this
                    // node's Name, so the log shows which property and node lacked a default.
                    default: throw new WebPanelDesignerException(string.Format(MsgWebPanelDesigner.WEBPANELDESIGNER_GETDEFAULTVALUE_NONODEDEFAULTVALUE, propertyName, Name));
            }
        }

        // Decides visibility for a named property. Each listed case returns a computed bool, and
        // unknown names throw rather than defaulting to visible or hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                    case "LayoutObject":
                    // Visibility is read from the applicable node of the KB object, cast to
                    // WebFormNode, not from this instance. LayoutObject shows only for non-Default
                    // generators.
                    return (_WebFormNode.KBObject.GetApplicableNode() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default;
                    case "ResponsiveLayoutObject":
                    // The exact complement of the LayoutObject case. For any given generator
                    // value, exactly one of LayoutObject and ResponsiveLayoutObject is visible.
                    return (_WebFormNode.KBObject.GetApplicableNode() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;
                // The ActivityLogValue property shows only when the bag holds a non-default value
                // for ActivityLogItemsProperty.ActivityLogValue.
                case "ActivityLogValue": return propertyBag.HasNonDefaultValue(ActivityLogItemsProperty.ActivityLogValue);
                // This case falls through to the next label, so ActivityLogDefaultItems and
                // ActivityLogItems share one rule: both are shown while this node's
                // ActivityLogValue is true.
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":  return ActivityLogValue;
                // Uses the static object.Equals, which takes a null argument without throwing. It
                // returns true only when WizardMainPanel is null, so the property is shown only
                // while it is unset.
                case "WizardMainPanel": return Equals(WizardMainPanel, null);
                    default:
                    // Mirrors the GetDefaultValue fallback. The message carries the property name
                    // and the node Name, and any property routed here without a case fails with
                    // this exception.
                    throw new WebPanelDesignerException(string.Format(MsgWebPanelDesigner.WEBPANELDESIGNER_ISVISIBLEPROPERTY_NONODEPROP, propertyName, Name));
            }
        }
    }

} // end of namespace Artech.SELDAZO.WebPanelBuilderGen.Nodes
