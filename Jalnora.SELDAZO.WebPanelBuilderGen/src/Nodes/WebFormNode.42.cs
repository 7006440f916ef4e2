/*
 * Supplies the designer's default values and visibility rules for the properties of a web form
 * root node, and exposes two activity-log properties kept in the node's property bag.
 * GetDefaultValue and IsVisibleProperty each branch on the property name, work out the answer from
 * the owning designer part, its KB object, the designer settings or the supplied property bag, and
 * throw WebPanelDesignerException for any name they do not handle. The two methods are linked: the
 * generator chosen as the default for "WebFormGenerator" later decides which of the two
 * layout-object properties is shown.
 */
using System;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Web Form node
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("CurrentColumn", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "CurrentColumn")]
	[VariableDef("AttributeName", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "AttributeName")]
	[VariableDef("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
	[VariableDef("FoundColumn", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "FoundColumn")]
	[VariableDef("StepCompleted", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "WizardStepCompleted")]
	[VariableDef("WizardItemInCollection", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "WizardItemInCollection")]
	[VariableDef("WizardItemIndex", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "WizardItemIndex")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("GridColumn", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridColumn")]
	[VariableDef("GridColumns", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridColumns")]
	[VariableDef("GridConfiguration", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridConfiguration")]
	[VariableDef("SavedGridView", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "SavedGridView")]
	[VariableDef("SelectedByDefault", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridColumnSelectedByDefault")]
	[VariableDef("ColumnTitle", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ColumnTitle")]
	[VariableDef("WizardMainSDT", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "WizardMainSDT")]
	[VariableDef("MultipleFilterItem", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("K2BFilterValuesSDTItem", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("WizardData", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "WizardData")]
	[VariableDef("PopOverSelectedUrl", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "PopOverSelectedUrl")]
	[VariableDef("PopOverControlsSDT", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "PopOverControlsItem")]
	[VariableDef("MultiRowCurrentIndex", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "MultiRowCurrentIndex")]
	[VariableDef("InCollection", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "InCollection")]
	[VariableDef("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
	[VariableDef("ModalEventProgramName", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ModalEventProgramName")]
	[VariableDef("ModalEventReturnValues", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ModalEventReturnValues")]
	[VariableDef("LineSeparatorControlsListItem", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "LineSeparatorControlsListItem")]
	[VariableDef("GridState", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "GridState")]
	[VariableDef("GridStateKey", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridStateKey")]
	[VariableDef("GridStateFilterValue", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ServerDateVariable")]
	[VariableDef("ServerNowVariable", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ServerNowVariable")]
	[VariableDef("ModalWindowOrigin", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ModalWindowOrigin")]
	[VariableDef("Guid")]
	//ConditionalConfirmation
	[VariableDef("ConfirmMessage", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "ConfirmationSubId")]
	[VariableDef("ConfirmationRequired", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ConfirmationRequired")]
	//Line Separator
	[VariableDef("LineSeparatorControlsList", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "LineSeparatorControlsList")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityListItem", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "ActivityListItem")]
	[VariableDef("ActivityList", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "ActivityList")]
	//Context Help
	[VariableDef("ContextualHelpControlsList", visibility: VariableVisibilityType_Enum.COLLECTION, overridenName: "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", visibility: VariableVisibilityType_Enum.PRIVATE, overridenName: "ControlsListItem")]
	//Controls definition
	[ControlDef("ModalWindow", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "K2BT_ModalWindowComponent")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "PopOver_Section")]
	//Conditional Confirmation
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "K2BT_ConfirmDialog")]
	//Line Separator
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "LineSeparatorUserControl")]
	//Context Help
	[ControlDef("ContextHelpUserControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, overridenName: "Table_LineSeparator_ContextHelp_Container")]
	//Methods generation
	[MethodDefAttribute("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.USER_METHOD, "'U_RefreshPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.USER_METHOD, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.USER_METHOD, MethodVisibilityType_Enum.USER_METHOD, "'U_StartPage'", false)]
	//Conditional Confirmation
	[MethodDefAttribute("ConfirmYes", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.COLLECTION, overridenName: "'ConfirmYes'")]
	[MethodDefAttribute("ConfirmNo", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.COLLECTION, overridenName: "'ConfirmNo'")]
	[MethodDefAttribute("ConfirmDialogOK", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.COLLECTION, overridenName: "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDefAttribute("ConfirmDialogCancel", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.COLLECTION, overridenName: "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDefAttribute("GlobalWizardConfirm", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.COLLECTION, overridenName: "GlobalEvents.K2B_WizardConfirm")]
	[MethodDefAttribute("UserWizardConfirm", type: MethodType_Enum.USER_METHOD, visibility: MethodVisibilityType_Enum.USER_METHOD, overridenName: "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.PRIVATE, overridenName: "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.PRIVATE, overridenName: "PopOver_UC.ClearComponent")]

	[MethodDef("ModalWindowCloseEvent", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.PRIVATE, overridenName: "K2BT_ModalWindow.OnClose")]
	[MethodDef("TransactionConfirmedGlobalEvent", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.PRIVATE, overridenName: "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", type: MethodType_Enum.EVENT, visibility: MethodVisibilityType_Enum.PRIVATE, overridenName: "GlobalEvents.K2BT_ModalCancelled")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Stored under the string key "ActivityLogItems" in the node's property bag, and the
		// getter and setter must use the same key or values will not round-trip; IsVisibleProperty
		// also has an "ActivityLogItems" case that shows it only while the activity log is
		// enabled.
		[Description("Activity log items")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("K2B Activity Log")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, this value is not read or written by a string key here but
		// through the shared OValue instance of WebFormNodeActivityLogClassProperty, applied to
		// this node's Properties.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return WebFormNodeActivityLogClassProperty.OValue.GetValue(Properties); }
			set { WebFormNodeActivityLogClassProperty.OValue.SetValue(Properties, value); }
		}

		// Every handled name assigns value and returns true. Any other name throws instead of
		// returning false, so callers may only ask for the names listed here. Each value is worked
		// out when the call is made, from the current Part, its KB object or the designer
		// settings, and is not cached.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "WebFormGenerator")
			{
				// A node for which IsWeb() is true gets the responsive generator, and any other
				// node gets the plain web panel generator; IsVisibleProperty later reads this
				// choice through GetWebFormGenerator to pick which layout-object property to show.
				bool isWeb = this.IsWeb();
				value = isWeb ? WebFormGenerators_Enum.ResponsiveWebPanelGenerator : WebFormGenerators_Enum.WebPanelGenerator;
				return true;
			}
			else if (propertyName == "ActivityLogDefaultItems")
			{
				// A fixed default that does not depend on the object or the settings.
				value = ActivityLogDefaultItems.OnErrorCallMethodExternal;
				return true;
			}

			else if (propertyName == "ActivityLogValue")
			{
				// Read from the KB object that owns the part, not from this node's property bag.
				value = ActivityLogValueProperty.OValue.GetValue(Part.KBObject);
				return true;
			}
			else if (propertyName == "SetMasterPage")
			{
				// The default comes from the designer settings. The direct cast throws
				// InvalidCastException if Part is not a FormDesignerPart, and the two
				// layout-object cases below use the same cast.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().DefaultSetMasterPageValue;
				return true;
			}
			else if (propertyName == "IncludeInMenu")
			{
				// The object counts as menu-eligible only when it declares no parm signatures:
				// true when Rules is null, Signatures is null or the count is zero. Because ||
				// short-circuits, each null test guards the member access after it. For example,
				// rules holding one signature give false, and rules with an empty signature list
				// give true.
				WebPanel webPanel = Part.KBObject as WebPanel;
				value = (
							webPanel.Rules == null
							|| webPanel.Rules.Signatures == null
							|| webPanel.Rules.Signatures.Count == 0
						);
				return true;
			}
			else if (propertyName == "TransactionName")
			{
				// Copies the "EntityName" value from the property bag passed in by the caller, not
				// from this node's own Properties.
				value = properties.GetPropertyValue<string>("EntityName");
				return true;
			}
			else if (propertyName == "ResponsiveLayoutObject")
			{
				// Taken from the designer settings; IsVisibleProperty shows this property only
				// when the root node uses the responsive generator.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().DefaultResponsiveLayoutObjectValue;
				return true;
			}
			else if (propertyName == "LayoutObject")
			{
				// Taken from the designer settings; IsVisibleProperty shows this property only
				// when the root node does not use the responsive generator.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().DefaultLayoutObjectValue;
				return true;
			}
			else
				throw new WebPanelDesignerException(string.Format(ResourceHelper.GetResource_DefaultValueNotProgrammed(), propertyName, this.Description));
		}

		// As in GetDefaultValue, a name without a case throws WebPanelDesignerException instead of
		// returning a value. The result for each property is worked out again on every call from
		// the current state of the node and the part.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// WizardMainPanel is asked with a null property bag, so the bag passed in here plays
			// no part in that decision. LayoutObject and ResponsiveLayoutObject use opposite tests
			// on the root node's generator, so exactly one of them is shown: with
			// ResponsiveWebPanelGenerator only ResponsiveLayoutObject is visible. ActivityLogValue
			// depends on the default items read from the given bag, while ActivityLogDefaultItems
			// and ActivityLogItems both follow whether this node's ActivityLogValue enables the
			// log.
			if (propertyName == "WizardMainPanel")
				return WizardMainPanel.IsVisibleProperty(properties: null);
			else if (propertyName == "ActivityLogValue")
				return ActivityLogHelper.UsesActivityLogFrom(ActivityLogHelper.GetActivityLogDefaultItems(propertyBag));
			else if (propertyName == "LayoutObject")
				return (Part.RootNode as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.ResponsiveWebPanelGenerator;
			else if (propertyName == "ResponsiveLayoutObject")
				return (Part.RootNode as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.ResponsiveWebPanelGenerator;
			else if (propertyName == "ActivityLogDefaultItems")
				return ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
			else if (propertyName == "ActivityLogItems")
				return ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
			else
				throw new WebPanelDesignerException(string.Format(ResourceHelper.GetResource_PropertyNotProgrammed(), propertyName, this.Description));
		}
	}
}
