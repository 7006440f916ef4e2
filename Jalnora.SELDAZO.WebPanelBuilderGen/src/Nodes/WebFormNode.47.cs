/*
 * Supplies the root designer node for a web panel form: class attributes declare the variables,
 * events, user-defined methods and user controls tied to the node, and the members expose
 * activity-log settings, default property values and property visibility. Properties live in the
 * node's property bag. ActivityLogItems reads and writes it by key, and ActivityLogClass goes
 * through a separate property definition object. GetDefaultValue and IsVisibleProperty each switch
 * on a property name and throw WebPanelDesignerException for any name they don't handle. Several
 * defaults come from the designer part, its settings or the underlying KB object rather than from
 * the bag.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using System.ComponentModel;
using Jalnora.Common.Helpers.XML;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using Jalnora.Common.Helpers.Object.Graph;
using Jalnora.Common.Helpers.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tabs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.ActivityLog;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares, as metadata, the variables, events, user-defined methods and user controls
	// associated with this node. Several variable names embed an {InternalName} token instead of a
	// fixed name.
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]

    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]

    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "K2BT_ConfirmDialog", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
    
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region ActivityLog
        // The visible-resolver attribute ties this property's visibility to the ActivityLogValue
        // key, which IsVisibleProperty answers by reading that value from the property bag.
        [Category("SELDAZO Activity Log")]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [NodePropertyDefinition]
        [Description("Activity log items")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            // Stored in the node's property bag under the literal key "ActivityLogItems", so the
            // key must match the property name used elsewhere.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        // The property's definition comes from WebFormNodeActivityLogClassProperty rather than
        // from this declaration, and both accessors delegate to that definition's
        // OriginalProperty.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            // Reads through the shared OriginalProperty against this node's own Properties bag,
            // not a field on the node.
            get { return WebFormNodeActivityLogClassProperty.OriginalProperty.GetValue(this.Properties); }
            set { WebFormNodeActivityLogClassProperty.OriginalProperty.SetValue(this.Properties, value); }
        }
        #endregion

        #region DefaultValues

        // Always returns true for a known name and throws for any other, so it never returns
        // false. Each supported property name must have a case here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
			switch (propertyName)
			{
				case "TransactionName":
					// The default is taken from EntityName in the passed-in property bag, which
					// may differ from this node's own bag. For example, a bag with EntityName
					// "Customer" yields "Customer".
					value = (properties.GetPropertyValue<string>("EntityName"));
					return true;
				case "SetMasterPage":
					// Read from the web panel designer settings, so changing that setting changes
					// the default for nodes that haven't set the property.
					value = ((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;
				case "ActivityLogValue":
					// Comes from the KB object itself through the ActivityLog property descriptor,
					// not from the node's property bag.
					value = ActivityLogPropertyDescriptor.Property.GetValue(this.KBObject);
					return true;
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.None;
					return true;
                case "WebFormGenerator":
                    // The default depends on the designer part's IncludeInMenu, which can itself
                    // fall back to the IncludeInMenu default below. A panel included in the menu
                    // gets MultipleContainer, and otherwise SignleContainer.
                    bool inMenu = ((WebPanelDesignerPart)this.DesignerPart).IncludeInMenu;
                    value = inMenu ? WebFormGenerators_Enum.MultipleContainer : WebFormGenerators_Enum.SignleContainer;
					return true;
				case "IncludeInMenu":
					// The cast assumes the designer part's KB object is a WebPanel.
					WebPanel wp = this.DesignerPart.KBObject as WebPanel;
					// True when the panel has no rules, no signature collection, or an empty one.
					// For example, a panel with one signature gets false, and through the chain
					// above its WebFormGenerator then defaults to SignleContainer.
					value = ((wp.Rules == null) || (wp.Rules.Signatures == null) || (wp.Rules.Signatures.Count == 0));
					return true;
                case "ResponsiveLayoutObject":
					// Same settings source as SetMasterPage. Which layout property is actually
					// shown is decided in IsVisibleProperty by the generator type.
					value = ((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
                case "LayoutObject":
					value = ((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
                default:
                    // Unknown names are treated as errors, and the message includes both the
                    // property name and this node's name.
                    throw new WebPanelDesignerException(string.Format(WebFormResources.CustomPropertyErrorNotFound, propertyName, this.Name));
            }
        }
        #endregion DefaultValues

		// Decides whether a named property is shown in the designer. Like GetDefaultValue, it
		// throws for any name without a case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// Checks the designer part's root node rather than this instance. LayoutObject
					// and ResponsiveLayoutObject are mutually exclusive: exactly one is visible,
					// depending on whether the generator is MultipleContainer.
					return (this.DesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MultipleContainer;
				case "ResponsiveLayoutObject":
					return (this.DesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MultipleContainer;
				case "WizardMainPanel":
					// Shown only when a WizardMainPanel value is present.
					return WizardMainPanel != null;
				case "ActivityLogValue":
					// Reads the activity-log value from the supplied property bag through the same
					// descriptor GetDefaultValue uses against the KB object.
					return propertyBag.GetPropertyValue<ActivityLogValue>(ActivityLogPropertyDescriptor.Property);
				case "ActivityLogDefaultItems":
					// The default-items and items properties share one visibility rule, both
					// following the ActivityLogValue member.
					return ActivityLogValue;
				case "ActivityLogItems":
					return ActivityLogValue;
				default:
					// Same error as GetDefaultValue, so a property registered with a visibility
					// resolver but missing here fails loudly instead of silently showing or
					// hiding.
					throw new WebPanelDesignerException(string.Format(WebFormResources.CustomPropertyErrorNotFound, propertyName, this.Name));
            }
        }
    }
}
