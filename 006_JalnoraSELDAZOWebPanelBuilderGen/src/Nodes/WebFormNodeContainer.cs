using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.GeneratorHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutBaseNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the names the generated page uses. Each VariableDef, ControlDef and MethodDef maps
    // a key to a generated name, and the last argument flags the entry. Keys are referenced
    // elsewhere by their string, so renaming a key here breaks those lookups even though the
    // generated name stays the same.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title"), ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true), VariableDef("ConfirmMessage", VariableVisibilityType_Enum._Local, "ConfirmMessage", true), VariableDef("ConfirmationRequired", VariableVisibilityType_Enum._Local, "ConfirmationRequired", true), MethodDef("ConfirmYes", MethodType_Enum._Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true), MethodDef("ConfirmNo", MethodType_Enum._Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true), MethodDef("ModalWindowCloseEvent", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true), MethodDef("PopOverActivateComponent", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true), MethodDef("PopOverClearComponent", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true), MethodDef("ConfirmDialogOK", MethodType_Enum._Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true), MethodDef("ConfirmDialogCancel", MethodType_Enum._Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true), MethodDef("ModalCancelledGlobalEvent", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true), MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true), VariableDef("ConfirmationSubId", VariableVisibilityType_Enum._Cached, "ConfirmationSubId", true), VariableDef("TrnContextAtt", VariableVisibilityType_Enum._Local, "TrnContextAtt", false), VariableDef("TrnContext", VariableVisibilityType_Enum._Local, "TrnContext", false), VariableDef("Message", VariableVisibilityType_Enum._Local, "Message", false), VariableDef("HttpRequest", VariableVisibilityType_Enum._Local, "HttpRequest", false), VariableDef("Window", VariableVisibilityType_Enum._Local, "Window", false), ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true), ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true), ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true), ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true), ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true), ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true), VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum._Cached, "LineSeparatorControlsList", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum._Local, "LineSeparatorControlsListItem", true), ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true), VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum._Cached, "ControlsList", true), VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum._Local, "ControlsListItem", true), VariableDef("InCollection", VariableVisibilityType_Enum._Cached, "InCollection", true), ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
        [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum._Cached, "MultiRowCurrentIndex", true)]
        [VariableDef("WizardItemIndex", VariableVisibilityType_Enum._Local, "WizardItemIndex", true)]
        [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum._Local, "WizardItemInCollection", true)]
        [VariableDef("ActivityList", VariableVisibilityType_Enum._Cached, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum._Cached, "ActivityListItem", true), VariableDef("StepCompleted", VariableVisibilityType_Enum._Local, "WizardStepCompleted", true), VariableDef("GridStateKey", VariableVisibilityType_Enum._Local, "GridStateKey", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum._Local, "GridStateFilterValue", true), VariableDef("GridState", VariableVisibilityType_Enum._Cached, "GridState", true), VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum._Local, "ModalWindowOrigin", true), VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum._Local, "ModalEventReturnValues", true), VariableDef("ModalEventProgramName", VariableVisibilityType_Enum._Local, "ModalEventProgramName", true), VariableDef("OutFile"), VariableDef("Session"), VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum._Local, "PopOverControls", true), VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum._Local, "PopOverControlsItem", true), VariableDef("ActivityLogProperties"), VariableDef("ActivityLogProperty"), VariableDef("Guid"), VariableDef("GridConfiguration", VariableVisibilityType_Enum._Local, "GridConfiguration", true), VariableDef("CurrentColumn", VariableVisibilityType_Enum._Local, "CurrentColumn", true), VariableDef("AttributeName", VariableVisibilityType_Enum._Local, "AttributeName", true), VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum._Local, "PopOverSelectedUrl", true), VariableDef("FoundColumn", VariableVisibilityType_Enum._Local, "FoundColumn", true), VariableDef("GridColumns", VariableVisibilityType_Enum._Local, "GridColumns", true), VariableDef("SavedGridView", VariableVisibilityType_Enum._Local, "SavedGridView", true), VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum._Local, "K2BFilterValuesSDT_{InternalName}", true), VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum._Local, "K2BFilterValuesSDTItem_{InternalName}", true), VariableDef("ColumnTitle", VariableVisibilityType_Enum._Local, "ColumnTitle", true), VariableDef("MultipleFilterItem", VariableVisibilityType_Enum._Local, "MultipleFilterItem_{InternalName}", true), VariableDef("SelectedByDefault", VariableVisibilityType_Enum._Local, "GridColumnSelectedByDefault", true), VariableDef("GridColumn", VariableVisibilityType_Enum._Local, "GridColumn", true), VariableDef("WizardData", VariableVisibilityType_Enum._Local, "WizardData", true), VariableDef("WizardMainSDT", VariableVisibilityType_Enum._Local, "WizardMainSDT", true), MethodDef("Start", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "Start", false), MethodDef("Refresh", MethodType_Enum._Event, MethodVisibilityType_Enum.Protected, "Refresh", false), MethodDef("OpenPage", MethodType_Enum._Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false), MethodDef("StartPage", MethodType_Enum._Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false), MethodDef("RefreshPage", MethodType_Enum._Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false), MethodDef("GlobalWizardConfirm", MethodType_Enum._Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true), MethodDef("UserWizardConfirm", MethodType_Enum._Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true), VariableDef("ServerNowVariable", VariableVisibilityType_Enum._Local, "ServerNowVariable", true), VariableDef("ServerDateVariable", VariableVisibilityType_Enum._Local, "ServerDateVariable", true)]
        public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
        {
            public bool AutomaticRefresh
            {
                get
                {
                    // This is computed on every read and never stored. It changes whenever
                    // whatever HasAutomaticRefresh inspects changes.
                    return this.HasAutomaticRefresh();
                }
            }

            public override string InternalCaption
            {
                get
                {
                    // An empty or null Title falls back to the base caption, so the designer tree
                    // never shows a blank label. For example, Title "" shows the base caption and
                    // Title "Customers" shows "Customers".
                    return (string.IsNullOrEmpty(Title) ? base.InternalCaption : Title);
                }
            }

            // Explicitly implemented properties
            Jalnora.SELDAZO.Common.LayoutObject Jalnora.SELDAZO.Common.IForm.LayoutObject
            {
                get
                {
                    // Exposes the layout object through the IForm interface only. The public
                    // LayoutObject property returns a KBObjectReference, and this one returns a
                    // LayoutObject from GetLayoutObject, so the two share a name but not a type.
                    return GetLayoutObject();
                }
            }

            [DefaultValue("")]
            [NodePropertyDefinition]
            public string Title
            {
                get
                {
                    // The string passed to GetPropertyValue and SetPropertyValue is the stored
                    // property key. It must match the property name exactly, or the value is read
                    // and written under a different key.
                    return GetPropertyValue<string>("Title");
                }
                set
                {
                    SetPropertyValue("Title", value);
                }
            }

            // An empty resolver argument means the default comes from the resolver with no source
            // property, not from a DefaultValue attribute.
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
            public WebFormGenerators_Enum WebFormGenerator
            {
                get
                {
                    return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
                }
                set
                {
                    SetPropertyValue("WebFormGenerator", value);
                }
            }

            // This defaults to true, so new forms include an error viewer unless it is turned off.
            [DefaultValue(true)]
            [Category("ErrorViewer")]
            [NodePropertyDefinition]
            public bool NeedErrorView
            {
                get
                {
                    return GetPropertyValue<bool>("NeedErrorView");
                }
                set
                {
                    SetPropertyValue("NeedErrorView", value);
                }
            }

            // The default and visibility are resolved when the parent changes, and visibility also
            // reacts to WebFormGenerator. Whether this reference is shown and filled in therefore
            // depends on which generator is chosen.
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel))]
            public KBObjectReference ResponsiveLayoutObject
            {
                get
                {
                    return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
                }
                set
                {
                    SetPropertyValue("ResponsiveLayoutObject", value);
                }
            }

            // The default is resolved with no source property, in the same way as
            // WebFormGenerator.
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
            public bool SetMasterPage
            {
                get
                {
                    return GetPropertyValue<bool>("SetMasterPage");
                }
                set
                {
                    SetPropertyValue("SetMasterPage", value);
                }
            }

            // Visibility is re-evaluated when the parent changes. The null default means no wizard
            // main panel is referenced until one is chosen.
            [DefaultValue((string)null), NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel)), BaseDesignerNodeVisibleResolver("OnParentChange")]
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

            // This has the same resolvers as ResponsiveLayoutObject, so both layout references
            // follow the WebFormGenerator choice together. Keep their attributes in step when
            // changing either one.
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel)), BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
            public KBObjectReference LayoutObject
            {
                get
                {
                    return GetPropertyValue<KBObjectReference>("LayoutObject");
                }
                set
                {
                    SetPropertyValue("LayoutObject", value);
                }
            }

            [DefaultValue(""), Category("Security")]
            [NodePropertyDefinition]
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

            // The default comes from EntityName, so TransactionName follows the entity until it is
            // set explicitly.
            [BaseDesignerNodeDefaultValueResolver("EntityName"), Category("Security")]
            [NodePropertyDefinition]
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

            // The Values list limits input to List, Display, Insert, Update, Delete or None. The
            // default is "None", and the list and the default must stay consistent.
            [NodePropertyDefinition(Values="{List;Display;Insert;Update;Delete;None}"), Category("Security"), DefaultValue("None")]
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

            // This is stored as free text with an empty default. Whether an empty value means "no
            // user activity" is decided by the generation code, not here.
            [DefaultValue(""), NodePropertyDefinition, Description("User Activity"), Category("Security")]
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

            // The default is supplied by the resolver with an empty argument rather than a fixed
            // DefaultValue, so the initial value may differ between nodes.
            [BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition, Description("IncludeInMenu"), Category("Menu")]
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

            // This defaults to false. Setting it to true switches generation to the multi-row
            // logic flagged as deprecated.
            [DefaultValue(false), NodePropertyDefinition, Category("Advanced")]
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

        }

}
