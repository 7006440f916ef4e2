/*
 * Part of the partial WebFormNode root designer node. Its attributes register the node type and
 * the controls, variables and methods the node contributes, and its two methods answer the
 * designer's questions about the node's properties. GetDefaultValue gives a starting value for a
 * named property. It draws on the WebPanelDesignerSettings of the root form part, the underlying
 * web panel object, the activity log property or the caller's property bag. IsVisibleProperty
 * decides whether such a property is shown, partly from this node's current values. Both throw
 * WebPanelDesignerException for any property name they do not handle.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Extensions;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BuiltIn.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GeneratedNodes.WebServicePublisher;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.IF.Extensions.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AppEvents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Patterns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BuiltIn.Variables.WidgetVariables;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BuiltIn.Variables.WizardVariables;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node is registered as "WebForm", captioned from its Title property, with its internal
	// name hidden. Each ControlDef and VariableDef entry names a control or variable and the
	// property name it is exposed under. Each MethodDef names either an internal event name,
	// written in quotes for user events, or external code such as a global event or a user control
	// event. Most entries are flagged ReadOnly, and the two activity log variables carry no
	// options at all.
	[NodeDefinition("WebForm", false, Icons.WebPanel, typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    //CONTROLS
	[ControlDef("PopOverWebComponent", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "PopOver_WC", ReadOnly = true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "PopOver_UC", ReadOnly = true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "I_ButtonConfirmYes", ReadOnly = true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "I_ButtonConfirmNo", ReadOnly = true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "LineSeparatorUserControl", ReadOnly = true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "ContextHelpUserControl", ReadOnly = true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "Section_CondConf_Dialog", ReadOnly = true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "Section_CondConf_Dialog_Inner", ReadOnly = true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "Table_LineSeparator_ContextHelp_Container", ReadOnly = true)]
	[ControlDef("PopOverSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "PopOver_Section", ReadOnly = true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "Confirm_Hidden_ActionsTable", ReadOnly = true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, ControlVisibilityPropertyName = "TableConditionalConfirm", ReadOnly = true)]
	//VARIABLES
	[VariableDef("Message", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "Message")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "TrnContext")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "Window")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "MultiRowCurrentIndex", ReadOnly = true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "InCollection", ReadOnly = true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "TrnContextAtt")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ServerDateVariable", ReadOnly = true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ServerNowVariable", ReadOnly = true)]
    //GRID BLOCK VARIABLES
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "GridStateFilterValue", ReadOnly = true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "GridStateKey", ReadOnly = true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "GridState", ReadOnly = true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "ActivityListItem", ReadOnly = true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "ActivityList", ReadOnly = true)]
    //Conditional Confirmation Variables
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ConfirmationRequired", ReadOnly = true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ConfirmMessage", ReadOnly = true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "ConfirmationSubId", ReadOnly = true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "LineSeparatorControlsListItem", ReadOnly = true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private,VariableVisibilityPropertyName = "HttpRequest")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "LineSeparatorControlsList", ReadOnly = true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, VariableVisibilityPropertyName = "ControlsList", ReadOnly = true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ControlsListItem", ReadOnly = true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "WizardData", ReadOnly = true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "ColumnTitle", ReadOnly = true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "GridColumnSelectedByDefault", ReadOnly = true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "AttributeName", ReadOnly = true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "GridColumns", ReadOnly = true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "CurrentColumn", ReadOnly = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "GridColumn", ReadOnly = true)]

    //METHODS
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, ExternalCode = "GlobalEvents.K2B_WizardConfirm", IsVisible = true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, InternalName = "'U_OpenPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, InternalName = "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, InternalName = "'U_StartPage'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, InternalName = "'U_WizardConfirm'", IsVisible = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, InternalName = "'ConfirmNo'", IsVisible = true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, InternalName = "'ConfirmYes'", IsVisible = true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, InternalName = "Start")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, InternalName = "Refresh")]
    //PopOver  methods
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, ExternalCode = "PopOver_UC.ActivateComponent", IsVisible = true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, ExternalCode = "PopOver_UC.ClearComponent", IsVisible = true)]
    //Static grid variables
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "MultipleFilterItem_{InternalName}", ReadOnly = true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "K2BFilterValuesSDT_{InternalName}", ReadOnly = true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "K2BFilterValuesSDTItem_{InternalName}", ReadOnly = true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "FoundColumn", ReadOnly = true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "WizardStepCompleted", ReadOnly = true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "SavedGridView", ReadOnly = true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "WizardItemIndex", ReadOnly = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "WizardMainSDT", ReadOnly = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "WizardItemInCollection", ReadOnly = true)]
    //PopOver variables
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "PopOverControls", ReadOnly = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "PopOverControlsItem", ReadOnly = true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, VariableVisibilityPropertyName = "PopOverSelectedUrl", ReadOnly = true)]
    //ActivityLog variables
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue,
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Every path that returns gives true, because unhandled names throw instead of returning
        // false. The type of the out value depends on the case: a settings layout identifier, a
        // bool, a string, an enum member, or whatever ActivityLogValueProperty.GetValue yields.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // Reads the responsive layout object from the settings stored on the root
                    // part. RootPart must be a FormDesignerPart, otherwise the cast throws
                    // InvalidCastException before any value is set.
                    value = ((FormDesignerPart)RootPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObjectGUID;
                    // Returns at once, which has the same result as breaking to the shared return
                    // at the end of the method.
                    return true;

                case "ActivityLogValue":
                    // Taken from the object that owns the root part rather than from the property
                    // bag, so it reflects what is stored on that object.
                    value = ActivityLogValueProperty.GetValue(this.RootPart.Object);
                    break;
                case "ActivityLogDefaultItems":
                    // No activity log items are preselected by default.
                    value = ActivityLogDefaultItems.None;
                    break;

                case "IncludeInMenu":
                    // Looks up the GeneXus web panel behind the root part so that its rule
                    // signatures can be inspected.
                    Jalnora.Genexus.Common.Objects.WebPanel webForm = this.RootPart.Object as Jalnora.Genexus.Common.Objects.WebPanel;
                    // Defaults to true only when the panel declares no signatures, treating null
                    // Rules or null Signatures like an empty list. For example, a panel with one
                    // signature gives Count 1 and therefore false, so it is left out of the menu
                    // by default.
                    value = (webForm.Rules == null || webForm.Rules.Signatures == null || webForm.Rules.Signatures.Count == 0);
                    break;

                case "TransactionName":
                    // Mirrors the EntityName currently held in the caller's bag, so the default
                    // follows whatever entity that bag names at the time of the call.
                    value = properties.GetPropertyValue<string>("EntityName");
                    break;

                case "LayoutObject":
                    // Non-responsive counterpart of ResponsiveLayoutObject, read from the same
                    // settings object on the root part.
                    value = ((FormDesignerPart)RootPart).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObjectGUID;
                    break;

                case "WebFormGenerator":
                    // Reads IsPreviewType through the ILanviRaPreview interface this class
                    // implements.
                    bool isNonEditable = ((ILanviRaPreview)this).IsPreviewType;
                    // Preview nodes default to HTMLGenerator and all other nodes to
                    // WebPanelGenerator, so a preview-type form starts on the HTML path.
                    value = isNonEditable ? WebFormGenerators_Enum.HTMLGenerator : WebFormGenerators_Enum.WebPanelGenerator;
                    return true;

                default:
                    // Any property routed here without a case fails loudly instead of leaving the
                    // out value unset, so every new property that relies on defaults needs a case
                    // added above.
                    throw new WebPanelDesignerException(String.Format("Default value was not provided for %1 property '{0}'", propertyName, this.Name));
            }
            // Shared exit for the cases that break out of the switch after assigning the out
            // value.
            return true;
        }
        // Visibility counterpart of GetDefaultValue. Like it, it throws for any name it does not
        // list, so every property that relies on this check needs a case here.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The two layout cases read this node's own ResponsiveDynamicLayout, so their result
            // depends on this node's generator choice.
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // Shown only while the node uses HTMLGenerator. For example, with
                    // HTMLGenerator this case returns true and the LayoutObject case false, and
                    // with WebPanelGenerator the reverse.
                    return ResponsiveDynamicLayout == WebFormGenerators_Enum.HTMLGenerator;

                case "LayoutObject":
                    // Exact complement of the case above, so for any single
                    // ResponsiveDynamicLayout value exactly one of the two layout properties is
                    // visible.
                    return ResponsiveDynamicLayout != WebFormGenerators_Enum.HTMLGenerator;

                case "WizardMainPanel":
                    // Hidden until a wizard main panel has been assigned to this node.
                    return WizardMainPanel != null;

                case "ActivityLogValue":
                    // Checks the value read from the supplied property bag, not the node's stored
                    // ActivityLogValue, so it reflects the bag the caller passes in.
                    return PopOverActivityLog.HasValues(ActivityLogValueProperty.ReadPropertyValue(propertyBag));

                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both item properties share one check on the node's own ActivityLogValue, so
                    // they are always shown or hidden together.
                    return PopOverActivityLog.HasLogSetup(ActivityLogValue);

                default:
                    // Unlisted names throw rather than defaulting to visible or hidden, matching
                    // the way GetDefaultValue treats names it does not handle.
                    throw new WebPanelDesignerException(String.Format("Visibility value was not provided for the %1 property '{0}'", propertyName, this.Name));
            }
        }
    }
}
