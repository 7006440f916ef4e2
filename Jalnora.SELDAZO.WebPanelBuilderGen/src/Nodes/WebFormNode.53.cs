/*
 * Describes, through class attributes, the variables, controls and events a WebForm designer node
 * adds to a generated web panel, and supplies part of the node's designer property logic.
 * ActivityLogClass is stored on the layout part, while ActivityLogItems lives in the node's own
 * property bag. GetDefaultValue and IsVisibleProperty each switch on a property name string. They
 * answer for the names they know and throw a WebPanelDesignerException for any other name, so a
 * new property handled by either resolver needs a matching case. Most defaults come from the
 * layout part's WebPanelDesignerSettings or from the underlying knowledge base object.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Trn;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Builder;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.SDK.Interfaces;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Editors.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a designer-facing name with the internal
    // name used in generated code. Some variable names contain an {InternalName} placeholder, for
    // example MultipleFilterItem_{InternalName}. Method internal names wrapped in single quotes,
    // such as 'U_RefreshPage', keep the quoting GeneXus uses for user events and subroutines.
    // Dotted names such as K2BT_ConfirmDialog.OnOKClicked or GlobalEvents.K2BT_ModalCancelled name
    // a control or global event followed by its event.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), 
        CaptionProperties = "Title", 
        InternalNameVisible = false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", internalName: "PopOver_Section"),
     ControlDef("PopOverUserControlName", internalName: "PopOver_UC"),
     ControlDef("PopOverWebComponent", internalName: "PopOver_WC"),
     ControlDef("Table_LineSeparator_ContextHelp_Container", internalName: "Table_LineSeparator_ContextHelp_Container"),
     ControlDef("ConditionalConfirmDialog", internalName: "K2BT_ConfirmDialog")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
    [MethodDef("Refresh", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "Refresh", helpHidden: false),
     MethodDef("ConfirmYes", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Private, internalName: "'ConfirmYes'"),
     MethodDef("ConfirmNo", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Private, internalName: "'ConfirmNo'")
    , MethodDef("Start", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "Start", helpHidden: false)
    ]
    [MethodDef("RefreshPage", type: MethodType_Enum.Subroutine, visibilityType: MethodVisibilityType_Enum.Public, internalName: "'U_RefreshPage'", helpHidden: false)]
    [ControlDef("LineSeparatorUserControl", internalName: "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", internalName: "ContextHelpUserControl")]
    [MethodDef("ConfirmDialogOK", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Private, internalName: "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("OpenPage", type: MethodType_Enum.Subroutine, visibilityType: MethodVisibilityType_Enum.Public, internalName: "'U_OpenPage'", helpHidden: false)]
    [MethodDef("StartPage", type: MethodType_Enum.Subroutine, visibilityType: MethodVisibilityType_Enum.Public, internalName: "'U_StartPage'", helpHidden: false)]
    [MethodDef("UserWizardConfirm", type: MethodType_Enum.Subroutine, visibilityType: MethodVisibilityType_Enum.Public, internalName: "'U_WizardConfirm'")]
    [MethodDef("GlobalWizardConfirm", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Private, internalName: "GlobalEvents.K2B_WizardConfirm", helpHidden: true)]
    [MethodDef("PopOverActivateComponent", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "PopOver_UC.ActivateComponent", helpHidden: true),
        MethodDef("PopOverClearComponent", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "PopOver_UC.ClearComponent", helpHidden: true),
        ]
    [ControlDef("ModalWindow", internalName: "K2BT_ModalWindow")]
    [MethodDef("ConfirmDialogCancel", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Private, internalName: "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ModalCancelledGlobalEvent", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("TransactionConfirmedGlobalEvent", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalWindowCloseEvent", type: MethodType_Enum.Event, visibilityType: MethodVisibilityType_Enum.Internal, internalName: "K2BT_ModalWindow.OnClose")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
    [ControlDef("ModalWebComponent", internalName: "K2BT_ModalWindowComponent")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,	IWebFormGenerator,	IRulesGenerator,	IVariablesDefinitionGenerator,	IGetCommands,	INodeGetDefaultValue,	IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region DesignerProperties


		// The value is read and written through the shared WebFormNodeActivityLogClassProperty
		// instance against LayoutPart, not through this node's property bag. Anything else reading
		// that definition from the same layout part therefore sees the same value.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
        {
			get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(LayoutPart); }
			set { WebFormNodeActivityLogClassProperty.Instance.SetValue(LayoutPart, value); }
		}

		// The visibility resolver attribute names ActivityLogValue. IsVisibleProperty also returns
		// ActivityLogValue for ActivityLogItems, so the collection is shown only while the
		// activity log is enabled.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("K2B Activity Log"), Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The "ActivityLogItems" key must stay identical to the case label in
			// IsVisibleProperty, or visibility lookups for this property fall through to the
			// exception.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { this.SetPropertyValue("ActivityLogItems", value); }
		}

		// Sets value and returns true for every recognised name, and never returns false. An
		// unrecognised name throws instead, so callers get either a default or an exception. The
		// properties bag is only consulted for TransactionName. All other defaults come from the
		// layout part, its settings or the knowledge base object.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ActivityLogValue":
					// Reads the default from the activity log properties part attached to
					// LayoutPart, using the static property definition rather than a node
					// property.
					value = ActivityLogPropertiesPart.ActivityLogValueProperty.GetValue(LayoutPart.ActivityLogPropertiesPart);
					return true;
				case "ResponsiveLayoutObject":
					// ResponsiveLayoutObject and LayoutObject both default to the matching fields
					// of the layout part's WebPanelDesignerSettings, so changing the settings
					// changes these defaults.
					var responsiveLayoutObject = LayoutPart.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					value = responsiveLayoutObject;
					return true;
				case "LayoutObject":
					var layoutObject = LayoutPart.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					value = layoutObject;
					return true;
				case "IncludeInMenu":
					// Defaults to true when the object is not a WebPanel, or when it has no
					// parameter signatures (null or empty). A web panel with one signature gives
					// Count 1, so the default is false. The short-circuit order checks Signatures
					// for null before reading Count.
					var kbObject = LayoutPart.Object as WebPanel;
					value = ((kbObject == null) || (kbObject.RulesPart.Signatures == null) || (kbObject.RulesPart.Signatures.Count == 0));
					return true;
				case "SetMasterPage":
					// The master page default comes from the Default_SetMasterPage setting, not
					// from the knowledge base object.
					value = LayoutPart.GetSettingsProperties<WebPanelDesignerSettings>().Default_SetMasterPage;
					return true;
                case "WebFormGenerator":
                    // When the base KB object part has ForceOldEditor set, the default generator
                    // is VIEWV4. Otherwise it is VIEWV2.
                    bool forceOldEditor = this.LayoutPart.GetBaseKBObjectPart().ForceOldEditor;
                    value = (forceOldEditor ? WebFormGenerators_Enum.VIEWV4 : WebFormGenerators_Enum.VIEWV2);
                    return true;
				case "TransactionName":
					// The default transaction name is whatever EntityName holds in the same
					// property bag, so it tracks that property until TransactionName is set
					// explicitly.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
                case "ActivityLogDefaultItems":
                    // Activity log default items start as None.
                    value = ActivityLogDefaultItems.None;
                    return true;
            }
			// Falling out of the switch means no default is defined for propertyName. The
			// localized error message includes the property name and this node's Id to help locate
			// the node.
			throw new WebPanelDesignerException(MsgUtils.GetMsg("DefaultValueNotDefined_Error", propertyName, this.Id.ToString()));
		}

		// Decides per property name whether the designer shows it, and throws for names without a
		// case. The result depends on current node state, so changing ProgramType, LayoutObject,
		// Wizard or ActivityLogValue can show or hide properties.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ActivityLogValue":
					// Visible only when both conditions hold: the program type is WebPanel and the
					// WebPanel member reports WebComponent as true. Any other program type hides
					// the activity log switch regardless of the component flag.
					return ((this.ProgramType == ProgramType_Enum.WebPanel) && WebPanel.WebComponent);
				case "LayoutObject":
					// LayoutObject and ResponsiveLayoutObject are mutually exclusive. InternalCSS
					// shows only the first and ResponsiveDesign shows only the second. Any other
					// LayoutObject value hides both.
					return (this.LayoutObject == LayoutObjectType_Enum.InternalCSS);
				case "ResponsiveLayoutObject":
					return (this.LayoutObject == LayoutObjectType_Enum.ResponsiveDesign);
				case "WizardMainPanel":
					// WizardMainPanel appears only when a Wizard value is present on the node.
					return (this.Wizard != null);
                case "ActivityLogItems":
                    // ActivityLogItems and ActivityLogDefaultItems share the same rule, so both
                    // appear and disappear together with the activity log switch.
                    return ActivityLogValue;
                case "ActivityLogDefaultItems":
                    return ActivityLogValue;
			}
			// Unknown property names are reported the same way as in GetDefaultValue, but with a
			// different message key so the two failures can be told apart.
			throw new WebPanelDesignerException(MsgUtils.GetMsg("IsVisibleProperty_Error", propertyName, this.Id.ToString()));
		}

        #endregion
	}
}
