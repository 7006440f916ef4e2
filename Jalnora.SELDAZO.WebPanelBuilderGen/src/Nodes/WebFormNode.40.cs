/*
 * Defines the designer root node for a web form, together with the variables, events, subroutines
 * and controls that the class attributes declare for generated web panels. Most of its members are
 * typed wrappers over a shared property store: each getter calls GetPropertyValue and each setter
 * calls SetPropertyValue with a string key equal to the property's name. The
 * NodePropertyDefinition, default-value and visibility-resolver attributes on those properties
 * shape how each value appears and defaults in the designer. InternalCaption and
 * IForm.GetWebPanelQualifiedName derive values from the node, and AutomaticRefresh defers to
 * HasAutomaticRefresh.
 */
#region Usings

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.VariableClassGenerator ;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormBuilders;
using System.Design;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects ;
using Jalnora.LanviRa.Localization;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs a key with a visibility (Hidden or Compatible) and a declared name.
	// Some also carry a trailing flag, and a few give only the key. Three declared names contain
	// an {InternalName} placeholder. MethodDef entries with quoted names such as 'U_OpenPage' are
	// subroutines or user events, while unquoted names are standard events or Control.Event
	// bindings. ControlDef entries name the user controls those events refer to. NodeDefinition's
	// CaptionProperties points at Title.
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Compatible, "MultiRowCurrentIndex")]
	[VariableDef("WizardData",VariableVisibilityType_Enum.Hidden, "WizardData")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection")]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls")]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted")]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Compatible, "LineSeparatorControlsList")]	
	[VariableDef("GridState", VariableVisibilityType_Enum.Compatible, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Compatible, "InCollection")]

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]

	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Compatible, "ConfirmationSubId", true)]
	[VariableDef("Session")]

	[VariableDef("ActivityList", VariableVisibilityType_Enum.Compatible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Compatible, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperty")]


	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Compatible, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem")]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin")]


	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]

	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]


	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Compatible, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Compatible, "'ConfirmNo'", true)]

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed")]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]



	[ControlDef("PopOverWebComponent", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "PopOver_Section")]

	[ControlDef("ModalWebComponent", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent")]
	[ControlDef("ModalWindow", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow")]



	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Compatible, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Compatible, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Compatible, "GlobalEvents.SELDAZO_WizardConfirm")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog")]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web_User_Component, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl")]


	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
		Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// This is computed on every read, has no setter and carries no NodePropertyDefinition, so
		// the designer cannot set it; its value comes entirely from HasAutomaticRefresh.
		public bool AutomaticRefresh { get { return HasAutomaticRefresh(); } }

		// As an explicit interface implementation, this is callable only through an IForm
		// reference. It returns whatever Encoder.Qualify builds for this node.
		string IForm.GetWebPanelQualifiedName()
		{
			return Encoder.Qualify(this);
		}

		#region Properties

		// Falls back to the localized "WebPanelCaption" resource only when Title is null or empty.
		// For example, Title "" yields the resource text, while Title "Orders" yields "Orders".
		public override string InternalCaption
		{
			get
			{
				// IsNullOrEmpty does not trim, so a Title of only spaces is returned as the
				// caption rather than replaced by the resource text.
				if (string.IsNullOrEmpty(Title))
				{
					return Resources.GetString("WebPanelCaption");
				}
				else
				{
					return Title;
				}
			}
		}

		// This is the caption source named by the node definition. Its default of "" makes
		// InternalCaption show the resource text until a title is entered.
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public string Title
		{
			// The string key must stay identical to the property name in both accessors; renaming
			// one without the other splits reads and writes across two different stored entries.
			get { return GetPropertyValue<string>("Title"); }
			set { this.SetPropertyValue("Title", value); }
		}

		// The two layout references below use the visibility resolver key
		// "OnParentChange:WebFormGenerator", which ties their visibility to this value. The
		// default is resolved through an empty resolver key rather than a fixed DefaultValue.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public WebFormGenerators_Enum WebFormGenerator
		{
			get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
			set { SetPropertyValue("WebFormGenerator", value); }
		}

		// Defaults to true, so a new node requests an error view unless it is turned off.
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("ErrorViewer")]
		public bool NeedErrorView
		{
			get { return GetPropertyValue<bool>("NeedErrorView"); }
			set { SetPropertyValue("NeedErrorView", value); }
		}

#pragma warning disable 0672
		// The reference is limited to WebPanel objects. Its default comes from the
		// "OnParentChange" resolver, and its visibility follows WebFormGenerator through the
		// suffixed resolver key.
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		// This has no fixed DefaultValue; the default is supplied by the resolver attribute with
		// an empty key.
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinition()]
		public bool SetMasterPage
		{
			get { return GetPropertyValue<bool>("SetMasterPage"); }
			set { SetPropertyValue("SetMasterPage", value); }
		}

		// This is restricted to WebPanel objects and defaults to null. Unlike the two layout
		// references, its visibility resolver key has no WebFormGenerator suffix.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue((string)null)]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference WizardMainPanel
		{
			get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
			set { SetPropertyValue("WizardMainPanel", value); }
		}

		// This uses the same resolvers and WebPanel restriction as ResponsiveLayoutObject, so both
		// references appear and default together.
		[BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}
#pragma warning restore 0672

		// This is grouped under Security with TransactionName, StandardActivityType and
		// ActivityName, and it defaults to an empty string.
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[Category("Security")]
		public string EntityName
		{
			get { return GetPropertyValue<string>("EntityName"); }
			set { this.SetPropertyValue("EntityName", value); }
		}


		// This has no fixed default; its resolver is keyed by "EntityName", linking its default to
		// that sibling property.
		[NodePropertyDefinition()]
		[Category("Security")]
		[BaseDesignerNodeDefaultValueResolver("EntityName")]
		public string TransactionName
		{
			get { return GetPropertyValue<string>("TransactionName"); }
			set { this.SetPropertyValue("TransactionName", value); }
		}


		// The Values list offers the designer six choices, with "None" as the default. The
		// property is typed as string and the setter stores whatever it receives, so values
		// assigned in code are not checked against that list.
		[DefaultValue("None")]
		[NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
		[Category("Security")]
		public string StandardActivityType
		{
			get { return GetPropertyValue<string>("StandardActivityType"); }
			set { this.SetPropertyValue("StandardActivityType", value); }
		}

		// The Description attribute labels this as the user activity. It defaults to an empty
		// string.
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[Category("Security")]
		[System.ComponentModel.Description("User Activity")]
		public string ActivityName
		{
			get { return GetPropertyValue<string>("ActivityName"); }
			set { this.SetPropertyValue("ActivityName", value); }
		}

		// This is placed in the Menu category. Its default comes from a resolver with an empty key
		// instead of a DefaultValue attribute.
		[NodePropertyDefinition()]
		[System.ComponentModel.Description("IncludeInMenu")]
		[Category("Menu")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool IncludeInMenu
		{
			get { return GetPropertyValue<bool>("IncludeInMenu"); }
			set { this.SetPropertyValue("IncludeInMenu", value); }
		}
		
		// This is off by default and grouped under Advanced. It is read and written through the
		// same key-based store as every other property here.
		[DefaultValue(false)]
		[Category("Advanced")]
		[NodePropertyDefinition()]
		public bool UseDeprecatedMultirowLogic
		{
			get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
			set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
		}

		#endregion 
	}
}
