/*
 * Describes a designer root node for a web form and ties it to the generator, preview and pop-over
 * interfaces it implements. Class attributes declare the events, variables and controls the node
 * can emit. The members here back node settings with a shared property bag. Two string switches
 * supply a default value and a visibility decision for each setting they handle, and any other
 * name raises a WebPanelDesignerException. Property names are plain strings, so the switch cases,
 * the attribute resolver argument and the bag keys must stay spelled alike for a setting to get a
 * default, show up or be stored.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelperDotNet;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Controls.Options;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Selection;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parsers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebLayout.Template;
using LanviRa;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.HelperServices;
using Jalnora.Common;
using Jalnora.SELDAZO.Common.Helpers.Conditional;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Common.Helpers.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef pairs a member name with the event or handler text it binds to, such as a
    // quoted user event or a GlobalEvents or control event name. The trailing flag is false only
    // for StartPage, OpenPage, RefreshPage, Start and Refresh. VariableDef names that contain
    // {InternalName} take the node's internal name, so each filter gets its own SDT, SDT item and
    // multiple-filter variable.
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Start", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Eventhandler, MethodVisibilityType_Enum.Internal, "Refresh", false)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("OutFile")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Properties

        // The value lives in the node's property bag under the key "ActivityLogItems" and not in a
        // field, so anything reading the bag directly sees the same collection. The Category
        // groups it with the other activity log settings in the designer grid.
        [NodePropertyDefinition, Category("SELDAZO Activity Log")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
        {
            // GetPropertyValue is read with the collection type as its generic argument, so the
            // stored value must be an ActivityLogItemsCollection for this getter to return it.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }
        #endregion


        #region INodeGetDefaultValue Members
        // NoInlining stops the JIT from inlining this method into its callers, so it keeps its own
        // stack frame.
        [MethodImpl(MethodImplOptions.NoInlining)]

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each handled case writes the out value and returns true. A name with no case falls
            // through to the throw below instead of returning false, so a new property needing a
            // default must get its own case here.
            switch (propertyName)
            {
                case "TransactionName":
                    // The default is read from the same property bag passed in (its "EntityName"
                    // entry), not from this node. The transaction name therefore starts out equal
                    // to whatever entity name the bag holds at that moment.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ResponsiveLayoutObject":
                    // Part is cast directly to FormDesignerPart, so this case requires the owning
                    // part to be of that type, or the cast throws InvalidCastException. The
                    // default comes from the designer's WebPanelDesignerSettings.
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
                    return true;
                case "WebFormGenerator":
                    // The generator default depends on the model. When the activity log is
                    // disabled it is HouseGenerator, otherwise ActivityLog. IsVisibleProperty uses
                    // this choice to decide which of the two layout settings is shown.
                    value = (Part.Model.IsActivityLogDisabled()) ? WebFormGenerators_Enum.HouseGenerator : WebFormGenerators_Enum.ActivityLog;
                    return true;
                case "SetMasterPage":
                    // SetMasterPage defaults to the value in the designer-wide
                    // WebPanelDesignerSettings, read through the same FormDesignerPart cast as the
                    // other settings cases.
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
                    return true;
				case "IncludeInMenu":
					WebPanel webPanel = Part.KBObject as WebPanel;
					// IncludeInMenu defaults to true when the web panel has no rules, no signature
					// list, or an empty one. For example, a panel with one parameter signature
					// gets Count 1 and so defaults to false.
					value = (webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0);
					return true;
                case "LayoutObject":
                    // LayoutObject takes its default from the designer settings. It is the layout
                    // counterpart used when the generator is not HouseGenerator.
                    value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    return true;
                case "ActivityLogDefaultItems":
				    // The activity log default items start at None, so no preset items are
				    // selected until the user picks some.
				    value = LanviRa.Utils.ActivityLogDefaultItems.None;
				    return true;
                case "ActivityLogValue": 
                    // ActivityLogValue is not taken from the bag. It is read from the activity log
                    // property definition and evaluated against the KB object itself, so the
                    // default mirrors the object's current setting.
                    value = this.GetActivityLogProperty().GetValue(Part.KBObject);
                    return true;
            
            }
            // The exception message is built from both the unknown property name and this node, so
            // the failing lookup can be traced to its node.
            throw new WebPanelDesignerException(ExceptionsMessages.PropertyNotBelongToWebFormNode(propertyName, this));
        }
        #endregion

        #region IVisibleProperty Members
		[MethodImpl(MethodImplOptions.NoInlining)]

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Like GetDefaultValue, every name this node exposes needs a case. An unlisted name
            // throws rather than being treated as hidden.
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // Visibility reads WebFormGenerator from Part.Source cast to WebFormNode, not
                    // from this instance, so it follows the part's root node.
                    // ResponsiveLayoutObject and LayoutObject test the same value with == and !=,
                    // so exactly one of the two is visible at a time.
                    return (Part.Source as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HouseGenerator;
                case "LayoutObject":
                    return (Part.Source as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.HouseGenerator;
                case "WizardMainPanel":
					// WizardMainPanel stays visible only while it has no value. Once a panel is
					// assigned, the setting is hidden from the grid.
					return WizardMainPanel == null;
				case "ActivityLogDefaultItems":
				// The two activity log item settings share one visibility rule: they appear only
				// while ActivityLogValue is true, while the flag itself is always shown.
				// ActivityLogItems also declares the ActivityLogValue resolver through its attribute.
				case "ActivityLogItems":
					return ActivityLogValue;
				case "ActivityLogValue": 
					return true;
            }
            // Reached only for names with no case above. The message is the same one
            // GetDefaultValue raises for an unknown property.
            throw new WebPanelDesignerException(ExceptionsMessages.PropertyNotBelongToWebFormNode(propertyName, this));
        }
        #endregion

        #region "Activity Log"
		
		// Unlike ActivityLogItems, this property has no bag key of its own. The attribute names
		// WebFormNodeActivityLogClassProperty as its definition, and both accessors go through the
		// property object returned by GetActivityLogClassProperty.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            set 
            {
               // The setter hands the value and the node's property bag to the property object,
               // which decides where and how the class name is stored.
               this.GetActivityLogClassProperty().SetValue(GetPropertyBag(), value);
            }
            get 
            {
               // The getter reads back through the same property object and bag, so a value set
               // above is returned here in the same form that object stores it.
               return this.GetActivityLogClassProperty().GetValue(GetPropertyBag());
            }
        }
        #endregion
    }
}
