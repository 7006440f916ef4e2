/*
 * Defines part of a designer root node for a web form. The class attributes register named
 * variables, methods, events and controls. The properties each read and write the base class's
 * keyed store through GetPropertyValue and SetPropertyValue, with a string key equal to the
 * property's own name. Three members are computed instead of stored: InternalCaption falls back to
 * the base caption, AutomaticRefresh calls HasAutomaticRefresh, and IForm.LayoutObject calls
 * GetLayoutObject. Warning 612 (use of an obsolete member) is disabled for the whole file and
 * restored after the namespace.
 */
#pragma warning disable 612
using System;
using System.ComponentModel;

using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.Genexus.Common.Objects;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In the VariableDef and MethodDef entries the first argument and the third argument often
    // match, but several differ. For example, StepCompleted pairs with WizardStepCompleted and
    // ContextualHelpControlsList with ControlsList. Renaming one side does not rename the other.
    // ActivityLogProperty and ActivityLogProperties pass only a name. Some third arguments hold an
    // {InternalName} token, some are quoted like 'U_RefreshPage', and some are dotted like
    // K2BT_ModalWindow.OnClose.
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.External, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
                               IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
                               ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
                               IPopOverGenerator, IForm
    {
        // The NodeDefinition attribute on the class sets CaptionProperties = "Title", which names
        // this property. Renaming Title means updating that string, the "Title" key below and
        // InternalCaption.
        [NodePropertyDefinition, DefaultValue("")]
        public string Title	{
            // The key string is the only link to the stored value. A typo here reads a different
            // entry instead of failing at compile time.
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Only null or "" falls back to the base caption. For example, Title "" gives
        // base.InternalCaption, Title "Orders" gives "Orders", and Title " " is not empty, so it
        // returns " ".
        public override string InternalCaption => String.IsNullOrEmpty(Title)
            ? base.InternalCaption
            : Title;


        // Unlike NeedErrorView, this property gets its default from a resolver with an empty
        // argument rather than from a DefaultValue attribute.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator {
            // The type argument must match the type stored under this key. Here it reads the value
            // back as the WebFormGenerators_Enum type.
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // This property defaults to true through DefaultValue and appears under the ErrorViewer
        // category, apart from the Security, Menu and Advanced groups below.
        [DefaultValue(true)]
        [NodePropertyDefinition, Category("ErrorViewer")]
        public bool NeedErrorView {
            get { return GetPropertyValue<bool>("NeedErrorView"); }
            set { SetPropertyValue("NeedErrorView", value); }
        }

        // The reference is limited to WebPanel objects. The text after the colon in the visibility
        // resolver matches the WebFormGenerator property's name, so keep the two in step if either
        // is renamed. LayoutObject below carries the same two resolver strings.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference ResponsiveLayoutObject	{
            // The value is read back as a KBObjectReference. The same holds for WizardMainPanel
            // and LayoutObject.
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Like WebFormGenerator and IncludeInMenu, this property's default comes from a resolver
        // with an empty argument, not from a DefaultValue attribute.
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public bool SetMasterPage {
            get { return GetPropertyValue<bool>("SetMasterPage"); }
            set { SetPropertyValue("SetMasterPage", value); }
        }

        // This property has an explicit null default. Its visibility resolver is "OnParentChange"
        // with no property name after a colon, unlike the two layout references.
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [DefaultValue(null)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference WizardMainPanel {
            get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
            set { SetPropertyValue("WizardMainPanel", value); }
        }
        // This KBObjectReference is not what IForm.LayoutObject returns. That member calls
        // GetLayoutObject and yields the Jalnora.SELDAZO.Common.LayoutObject type instead.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference LayoutObject {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }

        // This property opens the Security group. TransactionName's default resolver names it by
        // string.
        [NodePropertyDefinition, DefaultValue(""), Category("Security")]
        public string EntityName {
            get { return GetPropertyValue<string>("EntityName"); }
            set { SetPropertyValue("EntityName", value); }
        }

        // The resolver argument "EntityName" matches the EntityName property's name. No
        // DefaultValue attribute is given here, so the default comes only from that resolver.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("EntityName"), Category("Security")]
        public string TransactionName {
            // Reads and writes go through the same keyed store as EntityName, but under a separate
            // key, so changing EntityName later does not overwrite a stored TransactionName.
            get { return GetPropertyValue<string>("TransactionName"); }
            set { SetPropertyValue("TransactionName", value); }
        }

        // The allowed values are a fixed list of six strings given in NodePropertyDefinition. The
        // default "None" is one of them. The setter itself stores any string without checking it
        // against the list.
        [DefaultValue("None"), NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}"), Category("Security")]
        public string StandardActivityType {
            get { return GetPropertyValue<string>("StandardActivityType"); }
            // Because the value is a plain string, callers comparing it must match the exact
            // spelling in the Values list, such as "Insert" or "None".
            set { SetPropertyValue("StandardActivityType", value); }
        }

        // The Description text "User Activity" is separate from the stored key "ActivityName".
        [DefaultValue(""), NodePropertyDefinition, Description("User Activity"), Category("Security")]
        public string ActivityName {
            get { return GetPropertyValue<string>("ActivityName"); }
            set { SetPropertyValue("ActivityName", value); }
        }

        // This is the only property in the Menu category. Its description matches its name, and
        // its default comes from an empty resolver argument.
        [NodePropertyDefinition, Description("IncludeInMenu"), Category("Menu")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool IncludeInMenu {
            get { return GetPropertyValue<bool>("IncludeInMenu"); }
            set { SetPropertyValue("IncludeInMenu", value); }
        }

        // This property defaults to false and sits in the Advanced category. It is stored like the
        // others, so a saved true value stays until it is set again.
        [NodePropertyDefinition, DefaultValue(false), Category("Advanced")]
        public bool UseDeprecatedMultirowLogic {
            get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
            set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
        }

        // This property is recomputed on every read by calling HasAutomaticRefresh. It has no key
        // and no NodePropertyDefinition, so nothing is stored for it.
        public bool AutomaticRefresh => HasAutomaticRefresh();
        // This explicit interface implementation is reachable only through an IForm reference. The
        // fully qualified return type keeps it apart from the KBObjectReference property of the
        // same name declared above.
        Jalnora.SELDAZO.Common.LayoutObject IForm.LayoutObject => GetLayoutObject();
    }
}
#pragma warning restore 612
