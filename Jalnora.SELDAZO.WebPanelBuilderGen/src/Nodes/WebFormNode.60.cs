/*
 * Declares, through attributes, the variables, events and controls that the root web form node
 * supplies to generated panels. It also exposes the node's editable designer properties. Each
 * property reads and writes its value with GetPropertyValue and SetPropertyValue, keyed by a
 * string equal to its own name. Resolver attributes link the default value or visibility of some
 * properties to other properties or to parent changes. InternalCaption, AutomaticRefresh and the
 * explicit IForm.LayoutObject are computed rather than stored, and the last two delegate to
 * HasAutomaticRefresh and GetLayoutObject.
 */
using System;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs a lookup key with a visibility, the name used in generated code and a
	// flag, and the key and generated name sometimes differ, as StepCompleted maps to
	// WizardStepCompleted. Three filter variables embed an {InternalName} token in their generated
	// names instead of using a fixed name. The entries after the blank line pass only a key. In
	// the MethodDef and ControlDef blocks that follow, Location methods use quoted names such as
	// 'U_OpenPage', while events are bound to control or global event names such as
	// K2BT_ConfirmDialog.OnOKClicked.
	[
	VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false),
	VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false),
	VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true),
	VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true),
	VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false),
	VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true),
	VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true),
	VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true),
	VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true),
	VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true),
	VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true),
	VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true),
	VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true),
	VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true),
	VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true),
	VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true),
	VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true),
	VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true),
	VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true),
	VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true),
	VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true),
	VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true),
	VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true),
	VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true),
	VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true),
	VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true),
	VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true),
	VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true),
	VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
	VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true),
	VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true),
	VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true),
	VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true),
	VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true),
	VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true),
	VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true),
	VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true),
	VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true),
	VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true),
		
	VariableDef("OutFile"),
	VariableDef("ActivityLogProperties"),
	VariableDef("ActivityLogProperty"),
	VariableDef("Guid"),
	VariableDef("Session"),
	VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false),
	VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false),
	VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true),
	VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true),
	VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)
	]
	[
	MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false),
	MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false),
	MethodDef("OpenPage", MethodType_Enum.Location, MethodVisibilityType_Enum.Location, "'U_OpenPage'", false),
	MethodDef("StartPage", MethodType_Enum.Location, MethodVisibilityType_Enum.Location, "'U_StartPage'", false),
	MethodDef("RefreshPage", MethodType_Enum.Location, MethodVisibilityType_Enum.Location, "'U_RefreshPage'", false),
	MethodDef("UserWizardConfirm", MethodType_Enum.Location, MethodVisibilityType_Enum.Location, "'U_WizardConfirm'", true),
	MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm", true),
	MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true),
	MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true),
	MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true),
	MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true),
	MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true),
	MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true),
	MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true),
	MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true),
	MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)
	]
	[
	ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true),
	ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true),
	ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true),
	ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true),
	ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true),
	ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true),
	ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_WC", true),
	ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_UC", true),
	ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Public, "PopOver_Section", true)
	]
	[
	NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")
	]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Offered only when the parent's WebFormGenerator setting makes it visible; its default is
		// recalculated when the parent changes, and only WebPanel objects can be referenced.
		[
		NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))
		]
		public KBObjectReference LayoutObject
		{
			get
			{
				// The key string must stay identical to the property name, because a rename on
				// only one side would read and write a different stored value.
				return GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			set
			{
				SetPropertyValue("LayoutObject", value);
			}
		}

		// Uses the same visibility and default resolvers as LayoutObject, so both layout
		// references appear or hide together when WebFormGenerator changes.
		[
		NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator"),
		BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))
		]
		public KBObjectReference ResponsiveLayoutObject
		{
			get
			{
				// Stored under its own key, so it is kept separately from LayoutObject even when
				// both point to the same panel.
				return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
			}
			set
			{
				SetPropertyValue("ResponsiveLayoutObject", value);
			}
		}

		// Unlike the layout references, this has a plain null default with no default resolver,
		// and its visibility follows parent changes alone rather than WebFormGenerator.
		[
		NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("OnParentChange"),
		DefaultValue((string)null),
		KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))
		]
		public KBObjectReference WizardMainPanel
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("WizardMainPanel");
			}
			set
			{
				SetPropertyValue("WizardMainPanel", value);
			}
		}

		// Empty by default; TransactionName takes its default from this value through a resolver.
		[
		NodePropertyDefinition,
		Category("Security"),
		DefaultValue("")
		]
		public string EntityName
		{
			get
			{
				return GetPropertyValue<string>("EntityName");
			}
			set
			{
				SetPropertyValue("EntityName", value);
			}
		}
		// No DefaultValue attribute here; the initial value comes from the resolver keyed on
		// EntityName, so it follows the entity until it is set explicitly.
		[
		NodePropertyDefinition,
		BaseDesignerNodeDefaultValueResolver("EntityName"),
		Category("Security")
		]
		public string TransactionName
		{
			get
			{
				return GetPropertyValue<string>("TransactionName");
			}
			set
			{
				SetPropertyValue("TransactionName", value);
			}
		}
		// The Values list limits the designer choices to six options, but the value is stored as a
		// plain string, so the setter itself accepts any text.
		[
		NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}"),
		Category("Security"),
		DefaultValue("None")
		]
		public string StandardActivityType
		{
			get
			{
				return GetPropertyValue<string>("StandardActivityType");
			}
			set
			{
				SetPropertyValue("StandardActivityType", value);
			}
		}
		// A free-text activity name grouped under Security next to StandardActivityType, with an
		// empty default.
		[
		NodePropertyDefinition,
		Category("Security"),
		DefaultValue(""),
		Description("User Activity")
		]
		public string ActivityName
		{
			get
			{
				return GetPropertyValue<string>("ActivityName");
			}
			set
			{
				SetPropertyValue("ActivityName", value);
			}
		}
		// The default comes from a resolver with an empty key rather than from a fixed
		// DefaultValue attribute.
		[
		NodePropertyDefinition,
		BaseDesignerNodeDefaultValueResolver(""),
		Category("Menu"),
		Description("IncludeInMenu")
		]
		public bool IncludeInMenu
		{
			get
			{
				return GetPropertyValue<bool>("IncludeInMenu");
			}
			set
			{
				SetPropertyValue("IncludeInMenu", value);
			}
		}

		// Off by default, so the older multirow handling is used only when it is switched on
		// explicitly for this form.
		[
		NodePropertyDefinition,
		DefaultValue(false),
		Category("Advanced")
		]
		public bool UseDeprecatedMultirowLogic
		{
			get
			{
				return GetPropertyValue<bool>("UseDeprecatedMultirowLogic");
			}
			set
			{
				SetPropertyValue("UseDeprecatedMultirowLogic", value);
			}
		}

		// Both the default and the visibility come from resolvers with empty keys, and
		// ActivityLogDefaultItems depends on this value for its own visibility.
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}
		// Shown or hidden according to ActivityLogValue, so the default items are offered only in
		// step with the activity log setting.
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log default items")]
        public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		// LayoutObject and ResponsiveLayoutObject name this property in their visibility
		// resolvers, so changing it can show or hide those references.
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// On by default, unlike most of the boolean settings here, which default through resolvers
		// or to false.
		[Category("ErrorViewer"), DefaultValue(true), NodePropertyDefinition()]
		public bool NeedErrorView
		{
			get { return GetPropertyValue<bool>("NeedErrorView"); }
			set { SetPropertyValue("NeedErrorView", value); }
		}

		// The NodeDefinition names Title as its CaptionProperties entry, and InternalCaption falls
		// back when this is empty.
		[NodePropertyDefinition(), DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Read-only caption: with Title null or "" it returns the knowledge base object's name,
		// while a Title of "Customers" returns "Customers" whatever the object is called.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return ((IKBObject)Object).Name;
				else
					return Title;
			}
		}

		// Default supplied by a resolver with an empty key, like IncludeInMenu, rather than by a
		// fixed attribute value.
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("")]
		public bool SetMasterPage
		{
			get { return GetPropertyValue<bool>("SetMasterPage"); }
			set { SetPropertyValue("SetMasterPage", value); }
		}

        // Has no NodePropertyDefinition and no setter, so it is not stored with the node and is
        // computed again by HasAutomaticRefresh on every read.
        public bool AutomaticRefresh
        {
            get
            {
                return HasAutomaticRefresh();
            }
        }

        // Implemented explicitly because the public LayoutObject property already uses this name
        // with a KBObjectReference type, while IForm needs a Common.LayoutObject.
        Jalnora.SELDAZO.Common.LayoutObject IForm.LayoutObject
        {
            get
            {
                // Only callers using an IForm reference reach this getter; code working with
                // WebFormNode directly gets the KBObjectReference property instead.
                return GetLayoutObject();
            }
        }
    }
}
