/*
 * Declares, through attributes, the controls, methods and variables that a web form node brings to
 * its panel: confirm dialog buttons, pop-over components, line separator and context help
 * controls, and wizard, grid-state and activity-log variables. This part of the class also
 * supplies default property values and decides which properties are visible. GetDefaultValue and
 * IsVisibleProperty both switch on the property name and throw WebPanelDesignerException for any
 * name they do not handle, so a new property needs a case in whichever method is asked about it.
 * Some defaults read the designer part's WebPanelDesignerSettings or inspect the KB object as a
 * WebPanel.
 */
using System.Drawing.Design;

using Artech.Common.Properties;
using Artech.Common.Helpers.CodeParser;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Synchronization;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CommandHandlers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.ObjectDecomposition;
using Artech.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using System.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UIControls;
using LanviRa.Translations;
using LanviRa.UIControlsSupport;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Graph;
using Jalnora.SELDAZO.Common.SourceCode;
using Jalnora.SELDAZO.Common.ObjectDecomposition.TextCommandHandler;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Languages;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorData.CommandHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.GeneratorData;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Control Nodes

	// Each ControlDef and MethodDef pairs a logical name with a control or method kind and a
	// visibility kind. Where PropertyName is given, it replaces the logical name, as in
	// ButtonConfirmYes mapping to I_ButtonConfirmYes or PopOverActivateComponent mapping to
	// PopOver_UC.ActivateComponent. Where it is omitted, as for Section_CondConf_Dialog, no other
	// name is supplied.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HtmlButtonNode, ControlVisibilityType_Enum.Property, PropertyName = "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HtmlButtonNode, ControlVisibilityType_Enum.Property, PropertyName = "I_ButtonConfirmNo")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.LineSeparatorUserControl, ControlVisibilityType_Enum.Property, PropertyName = "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ContextHelpUserControl, ControlVisibilityType_Enum.Property, PropertyName = "ContextHelpUserControl")]
     [ControlDef("Section_CondConf_Dialog", ControlType_Enum.DivNode, ControlVisibilityType_Enum.Property)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.TableNode, ControlVisibilityType_Enum.Property)]
    [ControlDef("PopOverSection", ControlType_Enum.DivNode, ControlVisibilityType_Enum.Property, PropertyName = "PopOver_Section")]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.DivNode, ControlVisibilityType_Enum.Property, PropertyName = "Section_CondConf_Dialog_Inner")]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.TableNode, ControlVisibilityType_Enum.Property)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.TableNode, ControlVisibilityType_Enum.Property)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Property, PropertyName = "'U_RefreshPage'", Shortcut = false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, PropertyName = "'ConfirmNo'")]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Property, PropertyName = "'U_OpenPage'", Shortcut = false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Property, PropertyName = "'U_StartPage'", Shortcut = false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, PropertyName = "'ConfirmYes'")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, PropertyName = "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, PropertyName = "PopOver_UC.ClearComponent")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, PropertyName = "GlobalEvents.K2B_WizardConfirm")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Property, PropertyName = "'U_WizardConfirm'")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.BaseUserControl,
    ControlVisibilityType_Enum.Property, PropertyName = "PopOver_UC")]
    #endregion

    [NodeDefinition("WebForm", false, typeof(Icons), "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl,
    ControlVisibilityType_Enum.Property, PropertyName = "PopOver_WC")]
    [VariableDef("Message", VariableVisibilityType_Enum.IsObjectReference, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.IsObjectReference, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.IsObjectReference, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.IsComplexForEach, "MultiRowCurrentIndex")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.IsComplexForEach, "InCollection")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.IsObjectReference, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.IsObjectReference, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.IsObjectReference, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.IsObjectReference, "GridStateFilterValue")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.IsObjectReference, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType_Enum.IsComplexForEach, "GridState")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.IsComplexForEach, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.IsComplexForEach, "ActivityList")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.IsObjectReference, "ConfirmationRequired")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.IsObjectReference, "ConfirmMessage")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.IsComplexForEach, "ConfirmationSubId")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.IsObjectReference, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.IsObjectReference, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.IsComplexForEach, "LineSeparatorControlsList")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.IsComplexForEach, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.IsObjectReference, "ControlsListItem")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.IsObjectReference, "WizardData")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.IsObjectReference, "ColumnTitle")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.IsObjectReference, "GridColumnSelectedByDefault")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.IsObjectReference, "AttributeName")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.IsObjectReference, "GridColumns")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.IsObjectReference, "CurrentColumn")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.IsObjectReference, "GridColumn")]
    [MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, PropertyName = "Start", Shortcut = false)]
    [MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, PropertyName = "Refresh", Shortcut = false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.IsObjectReference, "MultipleFilterItem_{InternalName}")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.IsObjectReference, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.IsObjectReference, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.IsObjectReference, "FoundColumn")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.IsObjectReference, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.IsObjectReference, "SavedGridView")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.IsObjectReference, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.IsObjectReference, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.IsObjectReference, "WizardItemInCollection")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.IsObjectReference, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.IsObjectReference, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.IsObjectReference, "PopOverSelectedUrl")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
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
		// Every handled name assigns value and returns true. No path returns false, because an
		// unhandled name throws instead, so callers never see a false result from this part.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each case must assign the out parameter before returning. A case added without that
            // assignment will not compile.
            switch (propertyName)
            {
                case "WebFormGenerator":
                    // The generator default follows platform support: a page with native platform
                    // support starts on ThemeClassic, and any other page starts on Artech.
                    bool isMultiPlatform = IsPagePlatformNativeSupported();
                    value = isMultiPlatform ? WebFormGenerators_Enum.ThemeClassic : WebFormGenerators_Enum.Artech;
                    return true;
                case "TransactionName":
                    // TransactionName has no value of its own here. It copies the EntityName
                    // property from the same property bag, so its default tracks whatever
                    // EntityName holds at the time of the call.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ActivityLogValue":
                    {
                        // Computed from the KB object that owns the content designer part, through
                        // a new ActivityLogValueProperty each call, rather than stored on the
                        // node.
                        value = new ActivityLogValueProperty().GetValue(this.ContentDesignerPart.KBObject);
                        return true;
                    }
                case "ActivityLogDefaultItems":
                    {
                        // The activity-log default starts at None. In IsVisibleProperty,
                        // ActivityLogValue is shown only while ActivityLogDefaultItems is
                        // non-empty, and ActivityLogDefaultItems and ActivityLogItems only while
                        // ActivityLogValue is empty.
                        value = ActivityLogDefaultItems.None;
                        return true;
                    }
                case "ResponsiveLayoutObject":
                    // The explicit cast throws InvalidCastException if ContentDesignerPart is not
                    // a FormDesignerPart. This case reads ResponsiveLayout from the same settings
                    // object that the LayoutObject case reads Layout from.
                    value = ((FormDesignerPart)this.ContentDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
                    return true;
                case "LayoutObject":
                    // Same settings source as the responsive case, reading the Layout member
                    // instead. IsVisibleProperty shows only one of the two properties, chosen by
                    // the parent form node's generator.
                    value = ((FormDesignerPart)this.ContentDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().Layout;
                    return true;
                case "IncludeInMenu":
                    // Using as means a KB object that is not a WebPanel yields null here rather
                    // than an exception, and that null is handled on the next line.
                    WebPanel webPanel = this.ContentDesignerPart.KBObject as WebPanel;
                    // Defaults to true when there is no WebPanel, no rules, no signature list or
                    // an empty signature list. Only a WebPanel whose rules hold at least one
                    // signature defaults to false. For example, a panel with one signature gives
                    // Count 1, so the result is false.
                    value = ((webPanel == null) || (webPanel.Rules == null) || (webPanel.Rules.Signatures == null) || webPanel.Rules.Signatures.Count == 0);
                    return true;
            }

            // Reached only when no case matched, because every case returns. The message carries
            // the property name and the node's fully qualified name.
            throw new WebPanelDesignerException(string.Format(Messages.ErrorGetDefaultValue, propertyName, this.FullyQualifiedName));
        }

		// Returns visibility for a fixed set of property names. The activity-log cases read the
		// node's current values, so visibility can change as the user edits.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// The null-conditional operator makes the generator null when ParentFormNode
					// is null or not a WebFormNode. Null compares unequal to ThemeClassic, so
					// LayoutObject is then visible.
					return (this.ParentFormNode as WebFormNode)?.WebFormGenerator != WebFormGenerators_Enum.ThemeClassic;
				case "ResponsiveLayoutObject":
					// In the same null case the equality test is false, so ResponsiveLayoutObject
					// is hidden. When the parent is a WebFormNode, exactly one of the two layout
					// properties is visible.
					return (this.ParentFormNode as WebFormNode)?.WebFormGenerator == WebFormGenerators_Enum.ThemeClassic;
				case "WizardMainPanel":
                    // WizardMainPanel is shown only once it already holds a non-empty value. With
                    // no value the property stays hidden.
                    return !string.IsNullOrEmpty(WizardMainPanel);
                case "ActivityLogValue":
                        // ActivityLogValue is visible only while ActivityLogDefaultItems is
                        // neither null nor empty.
                        return !string.IsNullOrEmpty(ActivityLogDefaultItems);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both names share this case. They are visible only while ActivityLogValue is
                    // null or empty, so setting a value hides them.
                    return string.IsNullOrEmpty(ActivityLogValue);
                default:
					// Any name not listed throws rather than defaulting to visible. The message
					// reuses ErrorGetDefaultValue with the property name and the node's qualified
					// name.
					throw new WebPanelDesignerException(string.Format(Messages.ErrorGetDefaultValue, propertyName, this.FullyQualifiedName));
			}
		}
	}
}
