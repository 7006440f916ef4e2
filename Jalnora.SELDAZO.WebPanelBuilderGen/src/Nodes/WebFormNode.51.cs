/*
 * Defines one part of the designer node for a web panel's web form, with two roles. The class
 * attributes declare the variables, controls and event methods the node contributes to the
 * generated panel. The properties store the node's settings through GetPropertyValue and
 * SetPropertyValue, keyed by strings that match the property names. InternalCaption and the
 * explicit IForm member read those settings, or the panel info, to produce display and lookup
 * names. AutomaticRefresh differs from the other properties: it is not a stored setting and is
 * computed on each read.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Analyzer;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.ActivityLog;
    using Jalnora.SELDAZO.Common.Helpers.Analyzer;
    using Jalnora.SELDAZO.Common.Helpers.Analyzer.Consultas;
    using Jalnora.SELDAZO.Common.Helpers.Analyzer.Consultas.Common;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.DynamicProperties;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Core.Types.Framework;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Udm.Framework;
    using Jalnora.Udm.Framework.UD;
    using LanviRa.Resources;

    // CaptionProperties names Title, the same property InternalCaption prefers. A caption change
    // therefore follows Title edits. With InternalNameVisible false, the internal name is kept out
    // of view.
    [NodeDefinition(
        "WebForm",
        false,
        "LanviRa.Resources.Icons, WebPanel",
        typeof(Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDefAttribute("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Refresh", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Dynamic, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // This is an explicit interface implementation, so it can only be called through an IForm
        // reference, not on a WebFormNode variable. NoInlining, used on every accessor in this
        // file, stops the JIT from inlining the member, so each call stays its own stack frame.
        [MethodImpl(MethodImplOptions.NoInlining)]
        string Jalnora.SELDAZO.Common.IForm.GetWebPanelQualifiedName()
        {
            // The name comes from the panel info that WebPanelAnalyzer builds for this node, and
            // KBNameHelper then lower-cases it. Callers comparing names should therefore expect
            // the lower-case form.
            return KBNameHelper.GetNameInLowerCase(Jalnora.SELDAZO.Common.Analyzer.WebPanelAnalyzer.GetWebPanelInfo(this).Name);
        }

        // This is the display caption. An explicit Title wins; otherwise the localized web panel
        // title resource is used.
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Both null and empty titles take the fallback. A whitespace-only title counts as
                // set and is returned unchanged.
                if (string.IsNullOrEmpty(this.Title))
                {
                    // Replace strips every colon in the resource text, not just a trailing one.
                    // For example, a resource value "Web Panel:" becomes "Web Panel", and "A:B:"
                    // becomes "AB".
                    return this.Resources.GetResource(WebPanelBuilderGen.ResourceTitleWebPanel).Replace(":", "");
                }
                else
                {
                    return this.Title;
                }
            }
        }

        // A plain stored string whose declared default is empty. An empty value makes
        // InternalCaption fall back to the resource title.
        [
        NodePropertyDefinition,
        DefaultValue("")]
        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Title"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Title", value); }
        }

        // The default comes from a resolver given an empty key, not from a fixed DefaultValue.
        // ResponsiveLayoutObject and LayoutObject key their visibility on this property's name.
        [
        BaseDesignerNodeDefaultValueResolver(""),
        NodePropertyDefinition]
        public WebFormGenerators_Enum WebFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        // Stored in the ErrorViewer category with a declared default of true, so a node where the
        // value was never set reads as needing the error view.
        [
        NodePropertyDefinition,
        Category("ErrorViewer"),
        DefaultValue(true)]
        public bool NeedErrorView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NeedErrorView"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NeedErrorView", value); }
        }

        // Default and visibility both go through resolvers keyed "OnParentChange". Visibility also
        // names WebFormGenerator, so whether this reference is shown depends on that sibling
        // property as well. It only accepts WebPanel objects.
        [
        NodePropertyDefinition,
        Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel)),
        BaseDesignerNodeDefaultValueResolver("OnParentChange"),
        BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
        public KBObjectReference ResponsiveLayoutObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            // Same key string as the getter. A mismatch between the two strings would make writes
            // invisible to reads.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // A boolean setting whose default is produced by a resolver with an empty key rather than
        // a constant.
        [
        BaseDesignerNodeDefaultValueResolver(""),
        NodePropertyDefinition]
        public bool SetMasterPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("SetMasterPage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SetMasterPage", value); }
        }

        // Visibility is resolved through "OnParentChange", and the declared default is a null
        // reference. Reads on a fresh node therefore may return null, and callers must handle
        // that. Only WebPanel objects can be referenced.
        [
        BaseDesignerNodeVisibleResolver("OnParentChange"),
        NodePropertyDefinition,
        Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel)),
        DefaultValue((string)null)]
        public KBObjectReference WizardMainPanel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("WizardMainPanel"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("WizardMainPanel", value); }
        }

        // Uses the same resolver keys as ResponsiveLayoutObject, in reversed order. The two
        // references are shown and defaulted under the same conditions, and only WebPanel objects
        // are accepted.
        [
        NodePropertyDefinition,
        Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel)),
        BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator"),
        BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference LayoutObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("LayoutObject", value); }
        }

        // Security category setting with an empty default. TransactionName resolves its default
        // through this property's name.
        [
        NodePropertyDefinition,
        Category("Security"),
        DefaultValue("")]
        public string EntityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("EntityName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("EntityName", value); }
        }

        // Its default comes from a resolver keyed "EntityName", so an unset TransactionName is
        // derived from EntityName rather than being empty. Changing the EntityName key string
        // would break that link.
        [
        NodePropertyDefinition,
        Category("Security"),
        BaseDesignerNodeDefaultValueResolver("EntityName")]
        public string TransactionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("TransactionName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("TransactionName", value); }
        }

        // The Values string restricts the editor to six choices: List, Display, Insert, Update,
        // Delete and None. The default "None" is one of them. The value is stored as a plain
        // string, so code reading it compares against these exact spellings.
        [
        NodePropertyDefinition(Values = "{List;Display;Insert;Update;Delete;None}"),
        Category("Security"),
        DefaultValue("None")]
        public string StandardActivityType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("StandardActivityType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("StandardActivityType", value); }
        }

        // Free-text activity name in the Security category, defaulting to empty.
        [
        Description("User Activity"),
        Category("Security"),
        DefaultValue(""),
        NodePropertyDefinition]
        public string ActivityName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("ActivityName"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityName", value); }
        }

        // Menu category flag whose default comes from a resolver with an empty key, not a
        // constant.
        [
        Description("IncludeInMenu"),
        Category("Menu"), 
        NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("")]
        public bool IncludeInMenu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("IncludeInMenu"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("IncludeInMenu", value); }
        }

        // Advanced setting that defaults to false. Existing nodes without a stored value read as
        // not using the deprecated multirow logic.
        [
        NodePropertyDefinition,
        Category("Advanced"),
        DefaultValue(false)]
        public bool UseDeprecatedMultirowLogic
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("UseDeprecatedMultirowLogic"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("UseDeprecatedMultirowLogic", value); }
        }

        /// <summary>
        /// Whether if the web form needs activity log
        /// </summary>
        [
        Description("Activity log"),
        Category("SELDAZO Activity Log"),
        BaseDesignerNodeDefaultValueResolver(""),
        BaseDesignerNodeVisibleResolver(""),
        NodePropertyDefinition]
        public LanviRa.Utils.ActivityLogValue ActivityLogValue
        {
            // Both the default and the visibility come from resolvers with empty keys.
            // ActivityLogDefaultItems ties its own visibility to this property.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogValue>("ActivityLogValue"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogValue", value); }
        }

        // Visibility is resolved with the key "ActivityLogValue", so showing the default items
        // depends on the activity log setting above. The default comes from a resolver with an
        // empty key.
        [
        Description("Activity log default items"),
        Category("SELDAZO Activity Log"),
        BaseDesignerNodeDefaultValueResolver(""),
        BaseDesignerNodeVisibleResolver("ActivityLogValue"),
        NodePropertyDefinition]
        public LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<LanviRa.Utils.ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ActivityLogDefaultItems", value); }
        }

        // There is no setter and no NodePropertyDefinition, so this value is not stored with the
        // node's settings. Each read calls HasAutomaticRefresh, and the result reflects the node's
        // state at that moment.
        public bool AutomaticRefresh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return HasAutomaticRefresh(); }
        }
    }
}
