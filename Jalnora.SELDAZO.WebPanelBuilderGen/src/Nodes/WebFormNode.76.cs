/*
 * Acts as the root node of the web panel designer and supplies designer data on request. The
 * attributes declare, by name, the variables, events, rules and controls the node provides.
 * GetDefaultValue gives a default for a fixed set of property names, taken from the
 * WebPanelDesignerPart's settings, its provider or its KB object. IsVisibleProperty decides which
 * of those properties the designer shows: the two layout objects depend on the root node's
 * WebFormGenerator, and the activity-log items depend on ActivityLogValue. Each method throws
 * WebPanelDesignerException for a property name it does not handle, so a new property needs a
 * branch in both methods.
 */
using System.Design;
using System.Runtime.CompilerServices;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Interop;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Module;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Provider;
using LanviRa.Utils;
using Jalnora.Common.Library;
using Jalnora.Common;
using Jalnora.Common.Helpers.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.KoreBridge.Core.SDT;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.ContextHelp;
using Jalnora.SELDAZO.UI.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.CSharp;
using Jalnora.Architecture.Common.Enums;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The named arguments hide the internal name and take the node's caption from its Title
	// property; the attribute lists that follow register each variable, method and control under
	// the name given as its last string argument.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExtendedByTableNodes, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ExtendedByTableNodes, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ExtendedByTableNodes, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ExtendedByTableNodes, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ExtendedByTableNodes, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AllClasses, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ExtendedByTableNodes, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ExtendedByTableNodes, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExtendedByTableNodes, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExtendedByTableNodes, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExtendedByTableNodes, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExtendedByTableNodes, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AllClasses, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AllClasses, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AllClasses, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AllClasses, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExtendedByTableNodes, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AllClasses, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AllClasses, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ExtendedByTableNodes, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AllClasses, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExtendedByTableNodes, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ExtendedByTableNodes, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExtendedByTableNodes, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExtendedByTableNodes, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ExtendedByTableNodes, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExtendedByTableNodes, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExtendedByTableNodes, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserRule, MethodVisibilityType_Enum.IsRule, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExtendedByTableNodes, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExtendedByTableNodes, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExtendedByTableNodes, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExtendedByTableNodes, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExtendedByTableNodes, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExtendedByTableNodes, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ExtendedByTableNodes, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExtendedByTableNodes, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ExtendedByTableNodes, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExtendedByTableNodes, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExtendedByTableNodes, "PopOverSelectedUrl", true)]

	//Control Def
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_UC")]

	//Method Def
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserRule, MethodVisibilityType_Enum.IsRule, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]

	//MethodDef
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.UserRule, MethodVisibilityType_Enum.IsRule, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserRule, MethodVisibilityType_Enum.IsRule, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue
		,IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Nothing is set up here; property defaults are worked out when requested, through
		// GetDefaultValue below.
		public WebFormNode()
		{

		}

		// Every handled name sets value and returns true, and no path returns false, so an
		// unhandled name ends in an exception rather than a false result; the branches are
		// independent string comparisons, so their order does not matter.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, global::Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// The layout objects are read from the designer part's settings on each call, so a
			// default always reflects the current settings rather than a value cached on the node.
			if (propertyName == "ResponsiveLayoutObject")
			{
				value = (this.GetFormDesignerPart<WebPanelDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>()).ResponsiveLayoutObject;
				return true;
			}
			if (propertyName == "LayoutObject")
			{
				value = (this.GetFormDesignerPart<WebPanelDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>()).LayoutObject;
				return true;
			}
			// The provider is cast directly to WebPanelDesignerProvider, so a part with a provider
			// of another type throws InvalidCastException here instead of returning a default.
			if (propertyName == "WebFormGenerator")
			{
				bool _isTweetProject = ((global::Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Provider.WebPanelDesignerProvider)this.GetFormDesignerPart<WebPanelDesignerPart>().Provider).IsioTweetProject;
				// When IsioTweetProject is true the default is GX, otherwise JavaScript; this
				// choice then drives which layout property IsVisibleProperty shows.
				value = (_isTweetProject) ? WebFormGenerators_Enum.GX : WebFormGenerators_Enum.JavaScript;
				return true;
			}
			// The ActivityLogValue setting is evaluated against the part's KB object, which is
			// cast directly to IPropertyBag, so the default can differ per object while using one
			// shared setting.
			if (propertyName == "ActivityLogValue")
			{
				value = this.GetFormDesignerPart<WebPanelDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().ActivityLogValue.GetValue((IPropertyBag)this.GetFormDesignerPart<WebPanelDesignerPart>().KBObject);
				return true;
			}
			// The KB object is expected to be a Genexus WebPanel, because the as-cast yields null
			// for any other type and the next line reads its RulesPart.
			if (propertyName == "IncludeInMenu")
			{
				Jalnora.Genexus.Common.Objects.WebPanel _webPanel = this.GetFormDesignerPart<WebPanelDesignerPart>().KBObject as global::Jalnora.Genexus.Common.Objects.WebPanel;
				// The result is true when there is no rules part, no signature list, or an empty
				// one; for example, a panel with one parm signature gets false, so panels that
				// take parameters are not included in the menu by default.
				value = (_webPanel.RulesPart == null || _webPanel.RulesPart.Signatures == null || _webPanel.RulesPart.Signatures.Count == 0);
				return true;
			}
			// The transaction name defaults to the EntityName value in the bag passed in, not to
			// anything stored on this node.
			if (propertyName == "TransactionName")
			{
				value = properties.GetPropertyValue<string>("EntityName");
				return true;
			}
			// The default item set is a constant, so no activity-log items are preselected.
			if (propertyName == "ActivityLogDefaultItems")
			{
				value = ActivityLogDefaultItems.None;
				return true;
			}

			// The message names both the requested property and this node's runtime type, which
			// shows which class lacks a branch when a subclass inherits this method.
			throw new WebPanelDesignerException(KoreResources.InvalidPropertyRequested(propertyName, GetType().Name));
		}

		// As in GetDefaultValue, an unlisted property name throws instead of returning true or
		// false, so it never defaults to visible or hidden.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The generator is read from the part's root node through an as-cast to WebFormNode,
			// so the root must be a WebFormNode or this line throws NullReferenceException.
			if (propertyName == "LayoutObject")
			{
				// This check and the next are exact opposites, so for any generator value exactly
				// one of LayoutObject and ResponsiveLayoutObject is shown: GX shows the responsive
				// one, JavaScript shows the classic one.
				return ((this.GetFormDesignerPart<WebPanelDesignerPart>().RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GX);
			}
			if (propertyName == "ResponsiveLayoutObject")
			{
				return (this.GetFormDesignerPart<WebPanelDesignerPart>().RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX;
			}
			if (propertyName == "WizardMainPanel")
			{
				// The property is shown only once it already holds a value; it stays hidden while
				// it is null.
				return WizardMainPanel != null;
			}
			if (propertyName == "ActivityLogValue")
			{
				// The value is read from the bag passed in rather than from this node's own
				// property, so it follows whatever state that bag holds at the moment visibility
				// is checked.
				return propertyBag.GetPropertyValue<ActivityLogOptions>("ActivityLogValue") != ActivityLogOptions.Disabled;

			}
			// Both activity-log item properties share one rule and read the node's own
			// ActivityLogValue, so setting logging to Disabled hides the two together.
			if (propertyName == "ActivityLogDefaultItems" || propertyName == "ActivityLogItems")
			{
				return ActivityLogValue != ActivityLogOptions.Disabled;
			}

			// Same exception as in GetDefaultValue, so both methods fail the same way for a
			// property name neither handles.
			throw new WebPanelDesignerException(KoreResources.InvalidPropertyRequested(propertyName, GetType().Name));
		}
	}
}
