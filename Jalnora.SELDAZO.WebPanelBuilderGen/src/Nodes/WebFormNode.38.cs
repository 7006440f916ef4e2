/*
 * Part of the WebForm root designer node: its editable settings, a caption that falls back to the
 * node name, a computed automatic-refresh flag, and the web panel's qualified name for callers
 * holding an IForm reference. Nine settings read and write through GetPropertyValue and
 * SetPropertyValue, keyed by a string equal to the property's own name. The other five settings
 * delegate to singleton property definitions through their Instance field. Attributes on each
 * property supply its default, its category and, for some, a resolver that decides default or
 * visibility from the node's context. No call order is needed: each getter reads the current value
 * when it is called.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ImageProperties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.HTMLParsing;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebCommon;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Utils;
using Jalnora.Udm.Framework;
using AWP = Jalnora.SELDAZO.WebPanelBuilderGen;
using WC = Jalnora.SELDAZO.WebCommon;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuiltInWebComponents;
using IBaseForm = Jalnora.SELDAZO.Common.IForm;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Core.Helpers;
using Jalnora.Udm.Framework.Core.Shared;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuiltInWebComponents.ConditionalConfirmDialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuiltInWebComponents.ContextHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuiltInWebComponents.LineSeparator;
using Jalnora.SELDAZO.WebPanelBuilderGen.BuiltInWebComponents.ModalWindow;
using Jalnora.Genexus.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop.VariableReferenceModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Root designer node for a web panel. The class-level attributes declare the controls,
	// variables and events every generated page may use. The last argument of ControlDef and
	// VariableDef is the name emitted into the generated object. Names such as
	// "SELDAZOFilterValuesSDT_{InternalName}" carry a placeholder, so each owning node gets its
	// own variable rather than sharing one.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "K2BT_ModalWindowComponent")]
	[ControlDef("ModalWindow", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "K2BT_ModalWindow")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "LineSeparatorUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "K2BT_ConfirmDialog")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Zone, ControlVisibilityType_Enum.AsNeeded, "PopOver_Section")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridColumn")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ColumnTitle")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ModalWindowOrigin")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "Start",  false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ModalEventProgramName")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ModalEventReturnValues")]
	[MethodDef("StartPage", MethodType_Enum.Operation, MethodVisibilityType_Enum.ToolsVisible, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Operation, MethodVisibilityType_Enum.ToolsVisible, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "Refresh", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "GlobalEvents.K2BT_ModalConfirmed",true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "PopOver_UC.ClearComponent",true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "PopOver_UC.ActivateComponent",true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "K2BT_ModalWindow.OnClose",true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Editable, "GlobalEvents.K2BT_ModalCancelled",true)] 
	[MethodDef("UserWizardConfirm", MethodType_Enum.Operation, MethodVisibilityType_Enum.ToolsVisible, "'U_WizardConfirm'",true)] 
	[MethodDef("ConfirmDialogCancel",MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked",true)] 
	[MethodDef("ConfirmDialogOK",MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true)] 
	[MethodDef("RefreshPage", MethodType_Enum.Operation, MethodVisibilityType_Enum.ToolsVisible, "'U_RefreshPage'" ,false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm",true)] 
	[MethodDef("ConfirmYes",MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'",true)] 
	[MethodDef("ConfirmNo",MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'",true)] 
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "TrnContextAtt",false)]
	[VariableDef("TrnContext",VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control,"TrnContext",false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridStateKey")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridStateFilterValue")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Attribute, "GridState")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ServerDateVariable")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "WizardItemIndex")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Attribute, "ControlsList")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "WizardData")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ServerNowVariable")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "WizardStepCompleted")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "WizardMainSDT")]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ConfirmationRequired")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Attribute, "ActivityListItem")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "AttributeName")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ControlsListItem")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "CurrentColumn")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Attribute, "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "LineSeparatorControlsListItem")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Attribute, "LineSeparatorControlsList")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Attribute, "ActivityList")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "ConfirmMessage")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "PopOverControlsItem")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Attribute, "InCollection")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "FoundColumn")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Attribute, "ConfirmationSubId")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridColumns")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Attribute | VariableVisibilityType_Enum.Control, "GridConfiguration")]

	public partial class WebFormNode : BaseDesignerRootNode,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
		IVariablesGenerator,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IDynamicVariablesGenerator,
		IPopOverGenerator,
		IForm
	{
		// Read-only and computed on every access by delegating to HasAutomaticRefresh, so it never
		// goes stale. It has no NodePropertyDefinition attribute, so unlike the settings below it
		// is not declared as a node property.
		public bool AutomaticRefresh
		{
			// No setter: to change the outcome, change whatever state HasAutomaticRefresh
			// inspects.
			get
			{
				return HasAutomaticRefresh();
			}
		}

		// Explicit interface implementation, so it can only be called through an IForm reference,
		// not directly on a WebFormNode variable.
		string IForm.GetWebPanelQualifiedName()
		{
			// Depends on the node being bound to a KB object. If KBObject were null, this line
			// would throw NullReferenceException rather than return null or an empty name.
			return this.KBObject.QualifiedName.ToString();
		}

		// Caption shown for the node. The node definition names Title as its caption property, and
		// this getter adds the fallback to Name.
		public override string InternalCaption
		{
			get
			{
				// Only null or "" fall back to Name. A whitespace title is kept: Title " " returns
				// " ", Title "" returns Name, and Title "Customers" returns "Customers".
				if (string.IsNullOrEmpty(this.Title))
				{
					return this.Name;
				}
				return this.Title;
			}
		}
		
		// Defaults to the empty string, so a fresh node shows its Name as caption until a title is
		// typed, via the fallback in InternalCaption.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			// The key "Title" must match the name used by the property machinery. Renaming the
			// property without updating both string keys would split reads and writes from the
			// stored value.
			get { return GetPropertyValue<string>("Title"); }
			// Writes under the same "Title" key the getter reads. InternalCaption reads Title
			// through this property, so a new value shows in the caption on the next read.
			set { SetPropertyValue("Title", value); }
		}

		// The choice of form generator. ResponsiveLayoutObject and LayoutObject name this property
		// in their visibility resolver argument "OnParentChange:WebFormGenerator". Renaming it
		// means updating those attribute strings too.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// Defaults to true and is grouped under the ErrorViewer category in the property grid.
		// Read and written under the key "NeedErrorView".
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("ErrorViewer")]
		public bool NeedErrorView 
		{
			get { return GetPropertyValue<bool>("NeedErrorView"); }
			set { SetPropertyValue("NeedErrorView", value); }
		}

		// Reference limited to WebPanel objects. Its default comes from the "OnParentChange"
		// resolver, and its visibility from the resolver argument that also names
		// WebFormGenerator.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Boolean stored under "SetMasterPage". Its default comes from a resolver with an empty
		// argument, the same form used by WebFormGenerator and IncludeInMenu, instead of a fixed
		// DefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SetMasterPage
		{
			get { return GetPropertyValue<bool>("SetMasterPage"); }
			set { SetPropertyValue("SetMasterPage", value); }
		}

		// Unlike the two layout references, this has a fixed default of null and a visibility
		// resolver argument of plain "OnParentChange", with no dependency on WebFormGenerator.
		// Only WebPanel objects are accepted.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue((string)null)]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference WizardMainPanel
		{
			get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
			set { SetPropertyValue("WizardMainPanel", value); }
		}

		// Carries the same default resolver, visibility resolver and WebPanel restriction as
		// ResponsiveLayoutObject. The two differ only in the key they are stored under.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}
	
		// Value handling belongs to SecurityProperty.Instance, not to the node's own keyed
		// accessors. Changes to how security is read or defaulted go in that definition class,
		// which is also named in the attribute.
		[NodePropertyDefinition(Definition = typeof(SecurityProperty))]
		public bool Security { get { return SecurityProperty.Instance.GetValue(this); } set { SecurityProperty.Instance.SetValue(this, value); } }

		// Delegates to the EntitySecurityNameProperty singleton in the same way as Security. The
		// attribute's Definition type and the Instance used in the accessors must name the same
		// class.
		[NodePropertyDefinition(Definition = typeof(EntitySecurityNameProperty))]
		public string EntityName { get { return EntitySecurityNameProperty.Instance.GetValue(this); } set { EntitySecurityNameProperty.Instance.SetValue(this, value); } }

		// Delegates to the TransactionNameProperty singleton. The node itself holds no logic for
		// this value.
		[NodePropertyDefinition(Definition = typeof(TransactionNameProperty))]
		public string TransactionName { get { return TransactionNameProperty.Instance.GetValue(this); } set { TransactionNameProperty.Instance.SetValue(this, value); } }
	   
		// Delegates to the StandardActivityTypeProperty singleton. The property type and the
		// definition share the name StandardActivityType, so the getter's return type is the
		// enum-like type, not the property.
		[NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
		public StandardActivityType StandardActivityType { get { return StandardActivityTypeProperty.Instance.GetValue(this); } set { StandardActivityTypeProperty.Instance.SetValue(this, value); } }

		// Delegates to the ActivityNameProperty singleton. It is the last of the five settings
		// routed through a shared definition instead of a string key.
		[NodePropertyDefinition(Definition = typeof(ActivityNameProperty))]
		public string ActivityName { get { return ActivityNameProperty.Instance.GetValue(this); } set { ActivityNameProperty.Instance.SetValue(this, value); } }
		// Menu setting grouped under the Menu category. Its default comes from a resolver with an
		// empty argument rather than a fixed value, and it is stored under the key
		// "IncludeInMenu".
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Menu")]
		[Description("IncludeInMenu")]
		public bool IncludeInMenu
		{
			get { return GetPropertyValue<bool>("IncludeInMenu"); }
			set { SetPropertyValue("IncludeInMenu", value); }
		}
		
		// Defaults to false and sits in the Advanced category. Read and written under the key
		// "UseDeprecatedMultirowLogic", which must stay equal to the property name.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Advanced")]
		public bool UseDeprecatedMultirowLogic
		{
			get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
			set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
		}
	}
}
