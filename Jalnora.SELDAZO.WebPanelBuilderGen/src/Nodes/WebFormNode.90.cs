/*
 * Answers the designer's per-property questions for the root web form node: which default value a
 * property starts with, and whether it is shown. The class attributes register the node, with its
 * icon and "Title" as caption property, and declare the methods, controls and variables it
 * contributes to the generated web panel. GetDefaultValue derives defaults from the property bag,
 * the form designer part's WebPanelDesignerSettings, or the parent web panel's rules.
 * IsVisibleProperty ties the activity-log properties to ActivityLogValue and the two layout-object
 * properties to the top node's WebFormGenerator. Both methods throw WebPanelDesignerException for
 * any property name their switch does not list.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.PackageGenerator;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef pairs a designer-side name with the name used in
	// the web panel, such as "PopOverUserControlName" with "PopOver_UC". Some generated names
	// carry an {InternalName} placeholder. The two VariableDef entries for ActivityLogProperty and
	// ActivityLogProperties give the name alone.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_StartPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Execute, MethodVisibilityType_Enum.PublicAPI, "PopOver_UC.ClearComponent", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Execute, MethodVisibilityType_Enum.PublicAPI, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Execute, MethodVisibilityType_Enum.PublicAPI, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Execute, MethodVisibilityType_Enum.PublicAPI, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Execute, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Execute, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Execute, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicAPI, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicAPI, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicAPI, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicAPI, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicAPI, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicAPI, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicAPI, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicAPI, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicAPI, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicAPI, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicAPI, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicAPI, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicAPI, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicAPI, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicAPI, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl" , VariableVisibilityType_Enum.PublicAPI, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicAPI, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicAPI, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PublicAPI, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicAPI, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PublicAPI, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicAPI, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicAPI, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicAPI, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicAPI, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicAPI, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicAPI, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicAPI, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicAPI, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicAPI, "PopOverControlsItem", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicAPI, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, 
													ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Every listed case assigns the out value and returns true, so a caller never sees false
		// from this method. A name outside the switch ends in an exception rather than a false
		// result.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The transaction name defaults to whatever EntityName already holds in the same
				// property bag, so it is read from the bag, not from this node.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				// The generator default comes from the designer settings. With TraditionalFirst
				// false the value is Yes, and with TraditionalFirst true it is Compatibility. The
				// cast to FormDesignerPart uses "as", and the next line reads from the result
				// without a null check.
				case "WebFormGenerator":
					Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = this.FormPart as Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart;
					value = !formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().TraditionalFirst ? (object) WebFormGenerators_Enum.Yes : (object) WebFormGenerators_Enum.Compatibility;
					return true;
				// The web panel is reached through FormPart's parent. IncludeInMenu defaults to
				// true when the panel has no Rules, no Signatures collection, or zero signatures.
				// A panel whose rules hold one signature therefore starts with IncludeInMenu
				// false.
				case "IncludeInMenu":
					Jalnora.Genexus.Common.Objects.WebPanel webPanel = ((DesignerPart)((WebFormDesignerPart)this.FormPart).Parent) as Jalnora.Genexus.Common.Objects.WebPanel;
					value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
					return true;
				// Activity-log defaults start as Undefined. Whether the related properties are
				// shown is decided in IsVisibleProperty through ActivityLogValue.
				case "ActivityLogDefaultItems":
					value = LanviRa.Utils.ActivityLogDefaultItems.Undefined;
					return true;
				// The initializer computes the value from the parent designer part, so the default
				// depends on that part's contents at the time the designer asks.
				case "ActivityLogValue":
					value = ActivitiesLogPropertyInitializer.GetActivityLogPropertyValue(((DesignerPart)((WebFormDesignerPart)this.FormPart).Parent));
					return true;
				// Both layout objects default to the settings' TraditionalLayoutObject and
				// ResponsiveLayoutObject. Only one of the two is visible at a time, as decided by
				// the LayoutObject cases in IsVisibleProperty.
				case "LayoutObject":
					value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormPart).GetSettingsProperties<WebPanelDesignerSettings>().TraditionalLayoutObject;
					return true;
				case "ResponsiveLayoutObject":
					value = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
				// The message names both the property and this node's NodePath, so an unhandled
				// property can be traced to the node that was asked.
				default:
					throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Strings.NotImplementedGetDefaultValueForProperty, propertyName, this.NodePath));
			}
		}
		
		// The designer passes each property name here. The answer is computed from this node's
		// current state and ignores propertyBag, and names outside the switch throw.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// ActivityLogValue is offered only when HasHasActivitiesLogTable returns true.
				case "ActivityLogValue":
					return this.HasHasActivitiesLogTable();
				// Both activity-log item properties follow ActivityLogValue. Turning it off hides
				// the default items and the item list together, though their stored values remain.
				case "ActivityLogDefaultItems":
					return this.ActivityLogValue;
				case "ActivityLogItems":
					return this.ActivityLogValue;
				// LayoutObject and ResponsiveLayoutObject are tested against the same
				// WebFormGenerator of the top WebFormNode, not of this node, so exactly one of
				// them is visible. With Compatibility, LayoutObject shows and
				// ResponsiveLayoutObject is hidden. With Yes, the reverse holds.
				case "LayoutObject":
					return (((this.FormPart.GetTopPart() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Yes));
				case "ResponsiveLayoutObject":
					return (((this.FormPart.GetTopPart() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Yes));
				// WizardMainPanel is visible while it is null and hidden once it has been set.
				case "WizardMainPanel":
					return WizardMainPanel == null;
				// Same failure path as in GetDefaultValue, using the
				// NotImplementedIsVisibleForProperty message with the property name and NodePath.
				default:
					throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Strings.NotImplementedIsVisibleForProperty, propertyName, this.NodePath));
			}
		}
	}
}
