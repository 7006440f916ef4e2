/*
 * WebFormNode is the root designer node for a page; the part shown here holds its page-level
 * settings. Each stored setting reads and writes through GetPropertyValue and SetPropertyValue
 * with a string key that matches the property's own name, so the key and the name must stay in
 * step when either changes. The attributes on the properties set their defaults, their visibility
 * and which objects they may reference. InternalCaption and AutomaticRefresh are not stored: they
 * are computed each time they are read, from Title and Caption and from HasAutomaticRefresh. The
 * qualified name for IForm joins a namespace with the node's InternalName.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common;
using Jalnora.SELDAZO.Common.TypeDescriptors;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections.Properties;
using Artech.Architecture.Common.Helpers;
using System.ComponentModel;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Root designer node for a page. The attribute list registers the standard variables, controls
    // and events that the generator can add to the generated panel. Names like
    // "SELDAZOFilterValuesSDT_{InternalName}" hold a placeholder that takes the node's
    // InternalName, so each page gets its own variable name. The boolean at the end of each
    // definition is passed through as given; its meaning lives in the attribute classes.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [MethodDef("RefreshPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UDP, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInline, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInline, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInline, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedInline, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [MethodDef("ModalWindowCloseEvent",MethodType_Enum.Event,MethodVisibilityType_Enum.ProtectedInline, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)] 
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent",ControlType_Enum.WebControl,ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverSection",ControlType_Enum.WebControl,ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [MethodDef("PopOverActivateComponent",MethodType_Enum.Event,MethodVisibilityType_Enum.ProtectedInline,"PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent",MethodType_Enum.Event,MethodVisibilityType_Enum.ProtectedInline,"PopOver_UC.ClearComponent", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    public partial class WebFormNode: BaseDesignerRootNode, 
		IVariablesGenerator, 
		IMethodsGenerator, 
		IWebFormGenerator,
		IRulesGenerator, 
		IVariablesDefinitionGenerator, 
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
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
        #region class specific code

        // Explicit IForm implementation, so it is reachable only through an IForm reference. The
        // result is the namespace returned by BuilderInternals.GetTransactionNameSpace for this
        // node followed directly by InternalName. No separator is added here, so any dot must
        // already end the namespace: "Sales." with "OrderList" gives "Sales.OrderList", while
        // "Sales" gives "SalesOrderList".
        string IForm.GetWebPanelQualifiedName()
        {
            return Helpers.BuilderInternals.GetTransactionNameSpace(this) + this.InternalName;
        }

        // Overrides the base caption so that a user-set Title takes priority. The plain Caption is
        // used only when Title is null or empty. A Title made only of spaces is not empty and is
        // still returned.
        public override string InternalCaption
        {
            get
            {
                // IsNullOrEmpty covers both an unset property and the "" default declared on
                // Title, so either one falls back to Caption.
                if (string.IsNullOrEmpty(Title))
                {
                    return this.Caption;
                }
                return Title;
            }
        }

        // Free-text page title, "" by default. The node definition's CaptionProperties names
        // "Title", and InternalCaption reads it first, so renaming this property affects both.
        [NodePropertyDefinition()]
        [System.ComponentModel.DefaultValue("")]
        public string Title
        {
            get 
            { 
                // The key "Title" must match the key used by the setter below; a mismatch would
                // store values that are never read back.
                return GetPropertyValue<string>("Title"); 
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // Chooses the web form generator for the page. Its default comes from a resolver given an
        // empty argument. The visible resolvers on ResponsiveLayoutObject and LayoutObject name
        // "OnParentChange:WebFormGenerator", so a rename here must be mirrored in those strings.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            // Read as the enum type directly, so the stored value must be a WebFormGenerators_Enum
            // member.
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }
        
        // True by default through DefaultValue, and grouped under "ErrorViewer" in the property
        // grid.
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        [Category("ErrorViewer")]
        public bool NeedErrorView
        {
            get { return GetPropertyValue<bool>("NeedErrorView"); }
            set { SetPropertyValue("NeedErrorView", value); }
        }

        #region Export

        #region Non persistent properties

        // Computed and never persisted: each read calls HasAutomaticRefresh again. There is no
        // setter, so nothing can assign it, and it is not marked with NodePropertyDefinition like
        // the stored settings.
        public bool AutomaticRefresh
        {
            get { return HasAutomaticRefresh(); }
        }

        #endregion

        #endregion
        
        #endregion
        
        // Reference to another object, limited by KBObjectReferenceSettings to WebPanel objects.
        // Its default is resolved with "OnParentChange". Its visibility uses
        // "OnParentChange:WebFormGenerator", which ties whether it shows to the WebFormGenerator
        // property.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
        [KBObjectReferenceSettingsAttribute(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            // Returns whatever reference is stored under "ResponsiveLayoutObject". Callers should
            // allow for a missing reference when no default was resolved.
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Boolean flag whose default is resolved with an empty argument instead of a fixed
        // DefaultValue.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SetMasterPage
        {
            get { return GetPropertyValue<bool>("SetMasterPage"); }
            set { SetPropertyValue("SetMasterPage", value); }
        }

        // Wizard panel reference, again limited to WebPanel objects. Its declared default is null,
        // meaning no panel is chosen, so readers must handle a null reference. Visibility is
        // resolved with "OnParentChange" alone, without the WebFormGenerator suffix used on the
        // layout references.
        [DefaultValue(null)]
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettingsAttribute(typeof(WebPanel))]
        public KBObjectReference WizardMainPanel
        {
            get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
            set { SetPropertyValue("WizardMainPanel", value); }
        }
        // Uses the same default and visibility resolvers as ResponsiveLayoutObject and the same
        // WebPanel restriction. The two differ only in their storage key.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
        [KBObjectReferenceSettingsAttribute(typeof(WebPanel))]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }
        // Security entity name, "" by default. TransactionName's default resolver names this
        // property, so renaming it breaks that link.
        [NodePropertyDefinition()]
        [Category("Security")]
        [System.ComponentModel.DefaultValue("")]
        public string EntityName
        {
            get { return GetPropertyValue<string>("EntityName"); }
            set { SetPropertyValue("EntityName", value); }
        }

        // No fixed default. The resolver given "EntityName" derives the default from the
        // EntityName property, and an explicit value set here replaces that derived default.
        [Category("Security")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("EntityName")]
        public string TransactionName
        {
            get { return GetPropertyValue<string>("TransactionName"); }
            set { SetPropertyValue("TransactionName", value); }
        }

        // Kept as a string, not an enum. The Values list offers only List, Display, Insert,
        // Update, Delete and None as choices, and "None" is the default. Any word added to or
        // removed from that list changes what can be stored.
        [DefaultValue("None")]
        [Category("Security")]
        [NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}")]
        public string StandardActivityType
        {
            get { return GetPropertyValue<string>("StandardActivityType"); }
            set { SetPropertyValue("StandardActivityType", value); }
        }

        // Security activity name, "" by default, with "User Activity" as its description text in
        // the property grid.
        [Category("Security")]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [System.ComponentModel.Description("User Activity")]
        public string ActivityName
        {
            get { return GetPropertyValue<string>("ActivityName"); }
            set { SetPropertyValue("ActivityName", value); }
        }


        // Menu flag whose default is resolved with an empty argument, like SetMasterPage, and
        // grouped under "Menu".
        [Category("Menu")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("")]
        [System.ComponentModel.Description("IncludeInMenu")]
        public bool IncludeInMenu
        {
            get { return GetPropertyValue<bool>("IncludeInMenu"); }
            set { SetPropertyValue("IncludeInMenu", value); }
        }

        // Advanced switch, false by default. Like every stored setting, it is read back under its
        // own name as the key.
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        [Category("Advanced")]
        public bool UseDeprecatedMultirowLogic
        {
            get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
            set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
        }
    }
}
