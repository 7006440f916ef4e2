using System;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the designer root for a web page. The ControlDef, MethodDef and VariableDef
	// attributes list the controls, events and variables that generation may emit, and the Title
	// property doubles as the node caption through CaptionProperties.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false,
					CaptionProperties = "Title")]//If UnifiedCaption is not defined, the property with this name will be taken as caption.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.Full, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.Full, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.Full, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.Full, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.FullyQualifiedName, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.FullyQualifiedName, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.FullyQualifiedName, MethodVisibilityType_Enum.FullyQualifiedName, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.FullyQualifiedName, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.UserVariable, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.UserVariable, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.UserVariable, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Property, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Property, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.UserVariable, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.UserVariable, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Property, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.UserVariable, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.UserVariable, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.UserVariable, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.UserVariable, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Property, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Property, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Property, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Property, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.UserVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.UserVariable, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.UserVariable, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Property, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.UserVariable, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.UserVariable, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.UserVariable, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.UserVariable, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.UserVariable, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.UserVariable, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.UserVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.UserVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.UserVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.UserVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.UserVariable, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.UserVariable, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.UserVariable, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.UserVariable, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.UserVariable, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.UserVariable, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.UserVariable, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.UserVariable, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.UserVariable, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Starts as an empty string rather than null, so code reading GridLayout before anything
		// assigns it gets "" and needs no null check.
		internal string GridLayout { get; set; } = "";

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			// All node properties are stored by name through GetPropertyValue and
			// SetPropertyValue, so the string must match the property name for the attributes and
			// resolvers that refer to it by name to work.
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		public override string InternalCaption
		{
			get
			{
				// An empty or null Title falls back to the base caption, so a page never shows a
				// blank caption in the explorer; any non-empty Title, even whitespace, is used as
				// is.
				if (string.IsNullOrEmpty(Title))
				{//When Title is empty, we need this.InternalCaption to return the WebForm name.
					return base.InternalCaption;
				}
				return Title; //This node returns a caption different from its name, for being displayed in the Object Explorer.
			}
		}

		/// <summary>
		/// Set the SELDAZO Web generator
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			// The default comes from a resolver with an empty key rather than a DefaultValue
			// attribute, so the initial generator is computed at run time.
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		/// <summary>
		/// If set to true, it will include an ErrorViewer webcomponent to show the most recent error occurred.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("ErrorViewer")]
		public bool NeedErrorView
		{
			get { return GetPropertyValue<bool>("NeedErrorView"); }
			set { SetPropertyValue("NeedErrorView", value); }
		}

		// Visibility is re-evaluated when the parent changes and is tied to WebFormGenerator, so
		// this reference shows or hides as the generator choice changes; its default is also
		// recomputed on parent change.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// Unlike the layout references, this has a fixed null default and its visibility depends
		// only on a parent change, not on WebFormGenerator.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[System.ComponentModel.DefaultValue((string)null)]
		public KBObjectReference WizardMainPanel
		{
			get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
			set { SetPropertyValue("WizardMainPanel", value); }
		}

		// Carries the same visibility and default resolvers as ResponsiveLayoutObject, so both
		// layout references follow the WebFormGenerator choice together. Keep their resolver
		// arguments in step when editing either one.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		[Category("Security")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { SetPropertyValue("EntityName", value); }
		}

		// The default comes from a resolver keyed on EntityName, so an unset TransactionName
		// follows whatever EntityName holds.
		[Category("Security")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { SetPropertyValue("TransactionName", value); }
		}

		// Only the six values in the Values list are offered, and "None" is the default. The
		// stored value is a plain string, so any code comparing it must match these spellings
		// exactly.
		[Category("Security")]
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[DefaultValue("None")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { SetPropertyValue("StandardActivityType", value); }
		}

		[Category("Security")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[System.ComponentModel.Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { SetPropertyValue("ActivityName", value); }
		}

		// The default for menu inclusion is resolved at run time by a resolver with an empty key
		// rather than fixed by a DefaultValue attribute.
		[Category("Menu")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("IncludeInMenu")]
		public bool IncludeInMenu
		{
			get { return GetPropertyValue<bool>("IncludeInMenu"); }
			set { SetPropertyValue("IncludeInMenu", value); }
		}

		// Defaults to false, so the older multirow handling is used only when this is turned on
		// explicitly.
		[Category("Advanced")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool UseDeprecatedMultirowLogic
		{
			get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
			set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
		}

		// Both the visibility and default resolvers take an empty key, so they are not tied to
		// another property of this node.
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		// Visibility is keyed on ActivityLogValue, so the default items appear only according to
		// the activity log setting.
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		// Also keyed on ActivityLogValue for visibility, but it declares no default, so reading it
		// before it is set may return whatever GetPropertyValue yields for an unset collection.
		[Category("SELDAZO Activity Log")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}
	} // class
} // namespace
