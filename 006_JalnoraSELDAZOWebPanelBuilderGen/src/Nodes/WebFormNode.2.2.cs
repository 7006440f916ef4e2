using System;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the controls, variables and events the generated page relies on.
    // The names inside braces, such as {InternalName}, are filled per node, so each node gets its
    // own filter variables. Events marked with quoted names such as 'U_StartPage' are user events,
    // while the others bind to control or global events.
    [ControlDef("ModalWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Static,
        ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.None,
        "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.None,
        "LineSeparatorUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected,
        "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected,
        "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected,
        "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "Start", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Source, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Source, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "Refresh", false)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "GlobalEvents.K2BT_ModalConfirmed",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Static, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination,
        "K2BT_ModalWindow.OnClose",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Destination, "GlobalEvents.K2BT_ModalCancelled",
        true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Source, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Source, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None,
        "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo",
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Directive,
        Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem",
        true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
 
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IVariablesGenerator,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// The default for this property is resolved through GetDefaultValue, which reads it from
		// the referenced object.
		[NodePropertyDefinition,
         BaseDesignerNodeDefaultValueResolver(""),
         BaseDesignerNodeVisibleResolver(""),
         Category("SELDAZO Activity Log"),
         Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			// Backed by the node's property bag under the same name that GetDefaultValue matches,
			// so renaming the string in one place requires renaming it in the other.
			get { return GetPropertyValue<ActivityLogValue>("ActivityLogValue"); }
			set { SetPropertyValue("ActivityLogValue", value); }
		}

		// Shown only while ActivityLogValue is set, and its default comes from GetDefaultValue,
		// which yields the default of its type.
		[NodePropertyDefinition,
         BaseDesignerNodeDefaultValueResolver(""),
         BaseDesignerNodeVisibleResolver("ActivityLogValue"),
         Category("SELDAZO Activity Log"),
         Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems"); }
			set { SetPropertyValue("ActivityLogDefaultItems", value); }
		}

		// Shown only while ActivityLogValue is set. With no default-value resolver,
		// GetDefaultValue is not consulted for this property, and it has no case there.
		[NodePropertyDefinition,
         BaseDesignerNodeVisibleResolver("ActivityLogValue"),
         Category("SELDAZO Activity Log"),
         Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// The editing behavior of this property is supplied by WebFormNodeActivityLogClassProperty
		// rather than by attributes on the property.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// ActivityLogClass keeps no storage of its own; it reads and writes through the
			// ActivityLogProperties bag, so its value moves with that bag.
			get { return _ActivityLogClass.GetValue(this.ActivityLogProperties); }
			set { _ActivityLogClass.SetValue(this.ActivityLogProperties, value); }
		}

		/// <summary>
        /// Gets the value for the given property in its context.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        /// true if a value could be obtained; otherwise, false.
        /// </returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Any property name without a case here falls through to the exception below, so a new
			// property that relies on default-value resolution needs its own case, or reading its
			// default throws.
			switch (propertyName)
			{
				case "IncludeInMenu":
					// A web panel is included in the menu by default only when it has no parm
					// signatures, so a panel that needs parameters is left out. A missing rules
					// part or a missing signature list counts the same as zero signatures.
					value = (((WebPanel)this.ReferencedObject).Rules == null || ((WebPanel)this.ReferencedObject).Rules.Signatures == null || ((WebPanel)this.ReferencedObject).Rules.Signatures.Count == 0);
					return true;
				case "ActivityLogValue":
					// The default activity-log value is read from the referenced object rather
					// than from this node, so it reflects what is currently stored on the web
					// panel itself.
					value = _ActivityLogValue.GetValue(this.ReferencedObject);
					return true;
                case "ActivityLogDefaultItems":
                    // Returns the default of the ActivityLogDefaultItems type; true is still
                    // returned so the caller treats this as a resolved value rather than an
                    // unknown property.
                    value = default(ActivityLogDefaultItems);
                    return true;
				case "WebFormGenerator":
                    {
						// The default generator follows the model's designer behavior: in
						// integrated mode it is the web panel builder, otherwise the original
						// GeneXus model. Changing the mode therefore changes the default for every
						// node that has not set this property explicitly.
						bool useWebPanelBuilder = DesignerBehaviorDefinitionManager.IsWebPanelmIntegratedMode(this.Model);
                        value = useWebPanelBuilder ? WebFormGenerators_Enum.WebPanelBuilder : WebFormGenerators_Enum.OriginalGenexusModel;
						return true;
					}
				case "SetMasterPage":
					// Layout-related defaults are taken from WebPanelSettings, so a change in
					// those settings shows up as the new default on any node that has not
					// overridden the value.
					value = this.WebPanelSettings.SetMasterPage;
					return true;
				case "ResponsiveLayoutObject":
					value = this.WebPanelSettings.ResponsiveLayoutObject;
					return true;
				case "LayoutObject":
                    value = this.WebPanelSettings.LayoutObject;
					return true;
			}
			// This throw is the only exit for names not handled above; the message carries the
			// property name and the model name so the unassigned property can be traced to its
			// model.
			throw new WebPanelDesignerException(string.Format(Messages.WebPanelDesigner_UnAssignedProperty, (propertyName), this.Model.Name));
		}
  }
}
