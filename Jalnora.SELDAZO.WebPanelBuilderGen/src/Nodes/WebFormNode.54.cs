/*
 * Makes the web panel form the root designer node: its class attributes declare the events, user
 * methods, controls and variables that generated form code can refer to, each tied to a generated
 * name. Its two properties keep activity log settings in the node's property storage: one by a
 * string key, the other through a property definition object over ContentPropertyBag.
 * GetDefaultValue gives each known property its starting value from the node, its KBObject, the
 * designer settings or the project service. IsVisibleProperty decides which properties the
 * designer shows, mostly from the current layout generator and activity log choice. Both methods
 * throw WebPanelDesignerException for any property name they do not handle, rather than falling
 * back.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.ControlTypes;
using Jalnora.Architecture.Common.Events;
using Message = Jalnora.SELDAZO.ObjectDesigner.Generator.Message;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.IO;
using Jalnora.SELDAZO.GenexusInterop.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Packages.GAM.Common;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Webform Class
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true), MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true),
	MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true),MethodDef("PopOverActivateComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true),
	MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true),MethodDef("PopOverClearComponent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true),
	MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true), MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false),
	MethodDef("ConfirmDialogOK", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true), MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false),
	MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_StartPage'", false), MethodDef("ConfirmDialogCancel", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true),
	VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true), MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "Refresh", false), MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true),
	MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "Start", false), MethodDef("ModalWindowCloseEvent", MethodType_Enum.Normal, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true),VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true),
    //Controls
		ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_Section", true),ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_UC", true),VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true),ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "PopOver_WC", true),VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true),
        ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true), ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true), ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true), ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true), ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true),ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true),
    //Variables
    VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true), VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false), VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true), VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true), VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true),
        VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false),
        VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true), VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true), VariableDef("ActivityLogProperty"),
        VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true), VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true),VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true), VariableDef("ActivityLogProperties"),
        VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true), VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true), VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true),
        VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true),VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true), VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true), VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true), VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true),
        VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true), VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false),
        VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false), VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true),
        VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false), VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true),
        VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true), VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true), VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true), VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true), VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true),
        VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true), VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true),VariableDef("Session"),VariableDef("Guid"),VariableDef("OutFile"),
        VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true), VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true),
        VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true), VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true), VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true), VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator,IForm
	{
        /// <summary>
        /// Activity log items
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
        [System.ComponentModel.Category("SELDAZO Activity Log")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            // Reads the collection stored under the "ActivityLogItems" key; IsVisibleProperty only
            // shows this property when ActivityLogValue is Custom.
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			// Writes under the same key the getter reads, so the two strings must stay identical
			// or values written here are never read back.
			set { SetPropertyValue("ActivityLogItems", value); }
        }

        // Unlike ActivityLogItems, storage and lookup are handled by
        // WebFormNodeActivityLogClassProperty, and the value lives in ContentPropertyBag.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            // The getter and setter both go through the shared static PROPERTY definition, so any
            // change to the stored name or type belongs in that class.
            get { return WebFormNodeActivityLogClassProperty.PROPERTY.GetValue(ContentPropertyBag); }
            set { WebFormNodeActivityLogClassProperty.PROPERTY.SetValue(ContentPropertyBag, value); }
        }        
        
        // Returns true with value set for every name it handles and throws otherwise, so it never
        // returns false and a caller never sees an unassigned value.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
            switch (propertyName)
            {
                // New forms start with no default activity log items selected.
                case "ActivityLogDefaultItems":
                    value = ActivityLogDefaultItems.none;
                    return true;
                case "ActivityLogValue":
                    // The default comes from the knowledge base object rather than from the passed
                    // property bag, so it follows whatever is set on the object itself.
                    value = ActivityLogProperty.PROPERTY.GetValue(KBObject);
                    return true;
                case "SetMasterPage":
                    // Takes ApplyNewHome from the web panel designer settings; the cast requires
                    // Part to be a FormDesignerPart, or it throws InvalidCastException.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ApplyNewHome;
                    return true;
                case "WebFormGenerator":
                    // Reads a yes/no project setting through the project service located by
                    // Helper.GetService.
                    bool response = WebPanelSettingsSection.PROPERTY.GetValue(Helper.GetService<Jalnora.SELDAZO.ObjectDesigner.Services.IProjectService>());
                    // A true setting picks Grids and a false one picks Stencils; no other
                    // generator is chosen here.
                    value =  (response? WebFormGenerators_Enum.Grids : WebFormGenerators_Enum.Stencils);
                    return true;
                case "ResponsiveLayoutObject":
                    // Responsive and plain layout objects both default from the designer settings,
                    // so changing those settings changes the defaults for new forms.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
                    return true;
                case "LayoutObject":
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
                    return true;
                // Copies EntityName from the given property bag, so the default transaction is the
                // entity this form was built for.
                case "TransactionName": value = properties.GetPropertyValue<string>("EntityName"); return true;
                case "IncludeInMenu":
                    // The checks run left to right and stop early, so Signatures is never read
                    // when RulesPart is null and Count is never read when Signatures is null.
                    if (null == ((WebPanel)KBObject).RulesPart || ((WebPanel)KBObject).RulesPart.Signatures == null || ((WebPanel)KBObject).RulesPart.Signatures.Count == 0)
                    {
                        // A panel with no rules part or no signatures defaults to appearing in the
                        // menu.
                        value = true;
                    }
                    else value = false;
                        
                    // A panel whose rules hold one or more signatures defaults to staying out of
                    // the menu.
                    return true;
            }
            // The message is built from the property name and the node Path, so the error shows
            // which node asked for an unknown default.
            throw new Exception.WebPanelDesignerException(Language.WebPanelBuilderGenLanguageResource.ewsgen_DefaultValueError(propertyName, Path));                     
        }     

		// Returns the visibility for each property name it knows; any other name throws, so a new
		// dependent property needs a case here.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
                // This case and the next compare the same generator result with different values,
                // so at most one layout object property is shown at a time.
                case "ResponsiveLayoutObject": return GetLayoutDefinitionGenerator() == WebFormGenerators_Enum.Grids;
                case "LayoutObject": return GetLayoutDefinitionGenerator() == WebFormGenerators_Enum.Stencils;
                case "WizardMainPanel":
                    // The wizard main panel is only shown once it has a value, not offered empty.
                    return WizardMainPanel != null;
                // Activity log selection appears only when ActivityLogProperty reports a value for
                // the SELDAZO-enabled setting taken from this property bag.
                case "ActivityLogValue": return ActivityLogProperty.HasValue(Root.SELDAZOEnabledProperty.GetValue(propertyBag));
                // Shown only when the activity log covers all items; with Custom this returns
                // false and the next case returns true.
                case "ActivityLogDefaultItems": return ActivityLogValue == ActivityLogValue.All;
                // With ActivityLogValue set to Custom the item list is shown and the default items
                // are hidden; any value other than All or Custom hides both.
                case "ActivityLogItems": return ActivityLogValue == ActivityLogValue.Custom;
            }

            // Throws the same default-value error message that GetDefaultValue uses, even though
            // this failure comes from a visibility check.
            throw new Exception.WebPanelDesignerException(Language.WebPanelBuilderGenLanguageResource.ewsgen_DefaultValueError(propertyName, Path));           
		}
	}	
}
