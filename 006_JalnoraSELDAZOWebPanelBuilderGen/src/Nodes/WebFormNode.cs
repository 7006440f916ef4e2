using System;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Definitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every VariableDef, ControlDef and MethodDef below declares a variable, control or event that
	// pages built from this node need. Names with {InternalName} take the node's internal name, so
	// each page gets its own copy of those variables and they don't clash.
	[NodeDefinition("WebForm", false, "WebPanel",
	InternalNameVisible = false,
	CaptionProperties = "Title")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.None, "PopOver_UC", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("StartPage", MethodType_Enum.Callback, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Callback, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Callback, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Callback, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("Guid")]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDefAttribute("HttpRequest")]
	[VariableDefAttribute("OutFile")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDefAttribute("Session")]

	public partial class WebFormNode : BaseDesignerRootNode,
	IMethodsGenerator,
	ISelectWebFormGenerator,
	IWebFormGenerator,
	IRulesGenerator,
	IVariablesDefinitionGenerator,
	IVariablesGenerator,
	INodeGetDefaultValue,
	IAbstractWebFormGenerator,
	INodeIsVisibleProperty,
	ILanviRaPreview,
	LayoutNodes.IHTMLFormProcessor,
	IDynamicVariablesGenerator,
	IPopOverGenerator,
	IForm
	{
		// The default is resolved when the parent changes, and the property is shown or hidden by
		// the parent's WebFormGenerator value, so it is not fixed when the node is created.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference LayoutObject
		{
			// The string key must match the property name, because the designer stores values by
			// this key.
			get { return this.GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { this.SetPropertyValue("LayoutObject", value); }
		}

		// The empty resolver argument lets the default come from the resolver rather than a fixed
		// DefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SetMasterPage
		{
			get { return this.GetPropertyValue<bool>("SetMasterPage"); }
			set { this.SetPropertyValue("SetMasterPage", value); }
		}

		// Defaults to null, meaning no wizard main panel; visibility is re-evaluated when the
		// parent changes.
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[NodePropertyDefinition]
		[DefaultValue(null)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public KBObjectReference WizardMainPanel
		{
			get { return this.GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
			set { this.SetPropertyValue("WizardMainPanel", value); }
		}

		#region IAbstractWebFormGenerator Members
		// Resolved from the parent the same way as LayoutObject; visibility follows the
		// WebFormGenerator value.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return this.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { this.SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Other properties' visibility resolvers read this value, so changing it can show or hide
		// LayoutObject and ResponsiveLayoutObject.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
			{
			get { return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { this.SetPropertyValue("WebFormGenerator", value); }
			}

		#endregion //IAbstractWebFormGenerator


		public bool AutomaticRefresh
		{
			get
			{
				// Computed on every read and never stored, so it has no setter and no
				// NodePropertyDefinition; it tracks whatever HasAutomaticRefresh reports at that
				// moment.
				return HasAutomaticRefresh();
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return this.GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Title is null or empty, so a page with no
				// title still shows a caption in the designer tree. The node definition also names
				// Title as its caption property.
				return string.IsNullOrEmpty((string)Title) ? base.InternalCaption : Title;
			}
		}

		#region IWebFormGenerator Members

		[NodePropertyDefinition(Definition = typeof(SecurityProperty))]
		public bool Security
		{
			// Security goes through the shared SecurityProperty definition rather than a named
			// key, so it reads and writes the same stored value as every other node using that
			// definition.
			get { return ((Property<bool>)SecurityProperty.Instance).GetValue(GetProperties()); }
			set { ((Property<bool>)SecurityProperty.Instance).SetValue(GetProperties(), value); }
		}

		[NodePropertyDefinition(Definition = typeof(EntitySecurityNameProperty))]
		public string EntityName
		{
			// EntityName is also backed by a shared property definition, so its storage key stays
			// the same as in other generators that use EntitySecurityNameProperty.
			get { return ((Property<string>)EntitySecurityNameProperty.Instance).GetValue(GetProperties()); }
			set { ((Property<string>)EntitySecurityNameProperty.Instance).SetValue(GetProperties(), value); }
		}

		#endregion //IWebFormGenerator


		#region ISelectWebFormGenerator Members

		[NodePropertyDefinition(Definition = typeof(TransactionNameProperty))]
		public string TransactionName
		{
			// TransactionName, StandardActivityType and ActivityName all read from this node's
			// property bag through shared definitions. Renaming the C# property leaves the stored
			// key unchanged.
			get { return ((Property<string>)TransactionNameProperty.Instance).GetValue(GetProperties()); }
			set { ((Property<string>)TransactionNameProperty.Instance).SetValue(GetProperties(), value); }
		}

		[NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
		public StandardActivityType StandardActivityType
		{
			get { return ((Property<StandardActivityType>)StandardActivityTypeProperty.Instance).GetValue(GetProperties()); }
			set { ((Property<StandardActivityType>)StandardActivityTypeProperty.Instance).SetValue(GetProperties(), value); }
		}

		[NodePropertyDefinition(Definition = typeof(ActivityNameProperty))]
		public string ActivityName
		{
			get { return ((Property<string>)ActivityNameProperty.Instance).GetValue(GetProperties()); }
			set { ((Property<string>)ActivityNameProperty.Instance).SetValue(GetProperties(), value); }
		}

		// The Description and Category strings group this property under "Menu" in the property
		// grid.
		[Description("IncludeInMenu")]
		[Category("Menu")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool IncludeInMenu
		{
			get { return this.GetPropertyValue<bool>("IncludeInMenu"); }
			set { this.SetPropertyValue("IncludeInMenu", value); }
		}

		#endregion //ISelectWebFormGenerator
		
		// Defaults to true, so new pages include the error view unless it is turned off.
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("ErrorViewer")]
		public bool NeedErrorView
		{
			get { return this.GetPropertyValue<bool>("NeedErrorView"); }
			set { this.SetPropertyValue("NeedErrorView", value); }
		}

		// Defaults to false, so new pages use the current multirow logic unless this is turned on.
		[NodePropertyDefinition]
		[Category("Advanced")]
		[DefaultValue(false)]
		public bool UseDeprecatedMultirowLogic
		{
			get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
			set
			{
				SetPropertyValue("UseDeprecatedMultirowLogic", value);
			}
		}

		#region IForm Members

		string IForm.GetWebPanelQualifiedName()
		{
			// Reads the qualified name stored for the LayoutObject's identity in this node's
			// property bag. It dereferences LayoutObject, so LayoutObject must be set before a
			// generator asks for the web panel name through IForm.
			return GetProperties().GetPropertyValueString(LayoutObject.Identity,
				GenexusPropertyNames.QUALIFIEDNAME);
		}
		#endregion
	}
}
