/*
 * Defines the root designer node for a web form and what it adds to the generated panel. Class
 * attributes register the variables, events, methods and user controls the node contributes, and
 * mark Title as the caption property. The activity-log properties keep their values in the node's
 * property bag under string keys. ActivityLogClass instead goes through a separate property
 * definition object that works over the same Properties bag. GetDefaultValue supplies defaults by
 * name, drawing on panel designer settings, the KB object's property bag, the part's
 * responsive-design flag, the web panel's rule signatures or the caller's bag, and throws for any
 * other name.
 */
using System;
using System.ComponentModel;

using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;

using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument is the key and the third the name to emit, and the two differ in several
	// entries: key StepCompleted emits WizardStepCompleted, and key PopOverControlsSDT emits
	// PopOverControls. Some emitted names carry an {InternalName} token, as in
	// MultipleFilterItem_{InternalName}. OutFile, Guid, Session, ActivityLogProperty and
	// ActivityLogProperties give only the key. The last flag is false only for HttpRequest,
	// TrnContext, TrnContextAtt and Message.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Local, "GridConfiguration", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Local, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Local, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Local, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("OutFile")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Session")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverSection", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.User, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator, 
		IMethodsGenerator, 
		IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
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



		// The default resolver names no property. GetDefaultValue has a case for this key that
		// reads the object-level ActivityLog setting from the KB object, so a node starts out with
		// the panel object's own activity-log value.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Activity log")]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		public ActivityLogValue ActivityLogValue
		{
			// The literal key is the same string GetDefaultValue switches on, so renaming one
			// without the other sends a default request into the throw at the end of that method.
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		// The visibility resolver names ActivityLogValue, so whether this property is shown
		// depends on that property. GetDefaultValue answers this key with the None member.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Description("Activity log default items")]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}
		// This property has no default resolver, and GetDefaultValue has no case for
		// "ActivityLogItems". Asking that method for this name would reach its exception.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}
		
        // The value is neither stored nor read through GetPropertyValue. Both accessors pass the
        // node's Properties bag to the static definition object named in the attribute, and that
        // object owns the key and default.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return WebFormNodeActivityLogClassProperty.Definition.GetValue(Properties); }
            set { WebFormNodeActivityLogClassProperty.Definition.SetValue(Properties, value); }
        }

        // Every handled name assigns value and returns true, and any other name throws, so the
        // method never returns false. The properties argument is used only for TransactionName.
        // The other cases read from Part, the KB object or settings.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Matching is on the exact, case-sensitive property name, so "layoutobject" would fall
            // through to the exception.
            switch (propertyName)
            {
                case "LayoutObject":
                    // LayoutObject, SetMasterPage and ResponsiveLayoutObject come from the
                    // WebPanelDesignerSettings of the part. Each case casts Part to
                    // FormDesignerPart and fetches the settings again, so the default follows the
                    // current panel-level setting rather than a cached copy.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    return true;
                case "SetMasterPage":
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
                    return true;
                case "ActivityLogValue":
                    // The KB object itself is cast to IPropertyBag here, so this default is the
                    // object-level ActivityLog value, not the form part's.
                    value = WebPanelDesignerNodePropertiesDefinition.ActivityLog.GetValue((IPropertyBag)Part.KBObject);
                    return true;
                case "ResponsiveLayoutObject":
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    return true;
                case "ActivityLogDefaultItems":
                    // Inside this class the identifier resolves to the type rather than the
                    // property of the same name, by C#'s rule for a member named like its type.
                    // The result is the type's None member, not a read of the current property
                    // value.
                    value = ActivityLogDefaultItems.None;
                    return true;
                case "WebFormGenerator":
                    // The generator choice mirrors the part's ResponsiveDesign flag. For example,
                    // true yields ResponsiveEvolution and false yields Standard.
                    bool responsiveDesign = Part.GetPropertyBag().GetPropertyValue<bool>(WebPanelDesignerPropertiesDefinition.ResponsiveDesign);
                    value = responsiveDesign ? WebFormGenerators_Enum.ResponsiveEvolution : WebFormGenerators_Enum.Standard;
                    return true;
                case "IncludeInMenu":
                    // The type is written fully qualified and taken with an as-cast from the
                    // part's KB object.
                    Jalnora.Genexus.Common.Objects.WebPanel webpanel = Part.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;
                    // The panel goes into the menu by default only when it takes no parameters.
                    // This holds when Rules is null, when Signatures is null, or when there are
                    // zero signatures. For example, a panel with one parm signature gets false,
                    // and one with no rules gets true.
                    value = webpanel.Rules == null || webpanel.Rules.Signatures == null || webpanel.Rules.Signatures.Count == 0;
                    return true;
                case "TransactionName":
                    // The value is read from the bag passed by the caller, not from this node's
                    // Properties, so the transaction name defaults to whatever EntityName that bag
                    // holds.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
            }
            // Any unlisted name ends here, with a message carrying the property name and this
            // node's Name. For example, asking for "ActivityLogItems" produces "Property
            // 'ActivityLogItems' not found in panel '…'".
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format("Property '{0}' not found in panel '{1}'", propertyName, this.Name));
        }
	}
}
