/*
 * Declares, through class attributes, the events, subroutines, user controls and variables that a
 * web form root node contributes to the generated object, and implements two per-property hooks
 * for the designer. GetDefaultValue supplies a starting value for a property by name, and
 * IsVisibleProperty decides whether that property is shown. Both hooks read the designer settings
 * and the edited KB object through this node's Part cast to FormDesignerPart, so they assume the
 * node is attached to such a part. Both throw WebPanelDesignerException for any name they do not
 * handle, so every property routed to them needs its own case. The two activity log properties
 * keep their values in the node's property bag by different routes.
 */
using System;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.Windows.Forms;

using System.Security.Cryptography;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Dialog;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Localization;
using Jalnora.Common.Collections;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Architecture.Common.Packaging.ModuleGroup;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Xml;
using Jalnora.Architecture.Common.Xml.Serialization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.SourceParser;

using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Common.Help;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeParser;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Referenced;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Element;
using Jalnora.SELDAZO.Common.Helpers.Operation;
using Jalnora.SELDAZO.Common.Helpers.Connector;
using Jalnora.SELDAZO.Common.Helpers.Type;
using Jalnora.SELDAZO.Common.Helpers.Variable;
using Jalnora.SELDAZO.Common.Helpers.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.TransactionHelper;
using Jalnora.SELDAZO.Common.References;
using Jalnora.SELDAZO.Common.SolutionItems;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Builder;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.KBObjectDesignerModule;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Providers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the WebForm name with Title as its caption property. In each
	// MethodDef, ControlDef and VariableDef that follows, the first argument is the member's key
	// and the last string is the name used in the generated object. A few variable names contain
	// the literal token {InternalName}, so their final names depend on that value.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, 
					CaptionProperties= "Title"
					)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "K2BT_ConfirmDialog")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ConfirmYes",  MethodType_Enum.Event,  MethodVisibilityType_Enum.Private,  "'ConfirmYes'")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "PopOver_WC")]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "K2BT_ModalWindowComponent")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Local, "PopOver_UC")]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable",  VariableVisibilityType_Enum.Protected,  "ServerDateVariable")]
	[VariableDef("ServerNowVariable",  VariableVisibilityType_Enum.Protected,  "ServerNowVariable")]
	[VariableDef("WizardData",  VariableVisibilityType_Enum.Protected,  "WizardData")]
	[VariableDef("GridStateFilterValue",  VariableVisibilityType_Enum.Protected,  "GridStateFilterValue")]
	[VariableDef("TrnContextAtt",  VariableVisibilityType_Enum.Protected,  "TrnContextAtt", false)]
	[VariableDef("GridStateKey",  VariableVisibilityType_Enum.Protected,  "GridStateKey")]
	[VariableDef("GridState",  VariableVisibilityType_Enum.Local,  "GridState")]
	[VariableDef("SavedGridView",  VariableVisibilityType_Enum.Protected,  "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex",  VariableVisibilityType_Enum.Protected,  "WizardItemIndex")]
	[VariableDef("StepCompleted",  VariableVisibilityType_Enum.Protected,  "WizardStepCompleted")]
	[VariableDef("WizardMainSDT",  VariableVisibilityType_Enum.Protected,  "WizardMainSDT")]
	[VariableDef("WizardItemInCollection",  VariableVisibilityType_Enum.Protected,  "WizardItemInCollection")]
	[VariableDef("TrnContext",  VariableVisibilityType_Enum.Protected,  "TrnContext", false)]
	[VariableDef("ConfirmMessage",  VariableVisibilityType_Enum.Protected,  "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList",  VariableVisibilityType_Enum.Local,  "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem",  VariableVisibilityType_Enum.Protected,  "ControlsListItem")]
	[VariableDef("ConfirmationSubId",  VariableVisibilityType_Enum.Local,  "ConfirmationSubId")]
	[VariableDef("ActivityList",  VariableVisibilityType_Enum.Local,  "ActivityList")]
	[VariableDef("ActivityListItem",  VariableVisibilityType_Enum.Local,  "ActivityListItem")]
	[VariableDef("ConfirmationRequired",  VariableVisibilityType_Enum.Protected,  "ConfirmationRequired")]
	[VariableDef("InCollection",  VariableVisibilityType_Enum.Local,  "InCollection")]
	[VariableDef("Window",  VariableVisibilityType_Enum.Protected,  "Window", false)]
	[VariableDef("Message",  VariableVisibilityType_Enum.Protected,  "Message", false)]
	[VariableDef("MultiRowCurrentIndex",  VariableVisibilityType_Enum.Local,  "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsList",  VariableVisibilityType_Enum.Local,  "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem",  VariableVisibilityType_Enum.Protected,  "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest",  VariableVisibilityType_Enum.Protected,  "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem",  VariableVisibilityType_Enum.Protected,  "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem",  VariableVisibilityType_Enum.Protected,  "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT",  VariableVisibilityType_Enum.Protected,  "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault",  VariableVisibilityType_Enum.Protected,  "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn",  VariableVisibilityType_Enum.Protected,  "GridColumn")]
	[VariableDef("ModalWindowOrigin",  VariableVisibilityType_Enum.Protected,  "ModalWindowOrigin")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ModalEventReturnValues",  VariableVisibilityType_Enum.Protected,  "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName",  VariableVisibilityType_Enum.Protected,  "ModalEventProgramName")]
	[VariableDef("GridConfiguration",  VariableVisibilityType_Enum.Protected,  "GridConfiguration")]
	[VariableDef("CurrentColumn",  VariableVisibilityType_Enum.Protected,  "CurrentColumn")]
	[VariableDef("GridColumns",  VariableVisibilityType_Enum.Protected,  "GridColumns")]
	[VariableDef("PopOverSelectedUrl",  VariableVisibilityType_Enum.Protected,  "PopOverSelectedUrl")]
	[VariableDef("FoundColumn",  VariableVisibilityType_Enum.Protected,  "FoundColumn")]
	[VariableDef("AttributeName",  VariableVisibilityType_Enum.Protected,  "AttributeName")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle",  VariableVisibilityType_Enum.Protected,  "ColumnTitle")]
	[VariableDef("PopOverControlsSDT",  VariableVisibilityType_Enum.Protected,  "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem",  VariableVisibilityType_Enum.Protected,  "PopOverControlsItem")]
	public partial class WebFormNode : BaseDesignerRootNode , IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Every handled case sets value and returns true, and the method has no path that returns
		// false. A caller that treats false as "no default" gets an exception for an unlisted name
		// instead, and the out value is always set whenever the method returns.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				// The three layout-related defaults are copied from the WebPanelDesignerSettings
				// held by the part, so changing those settings changes the defaults of nodes that
				// take them afterwards.
				case "LayoutObject":
					value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
				case "SetMasterPage":
					value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;
				case "TransactionName":
					// The transaction name defaults to whatever EntityName holds in the same
					// property bag, so it follows that property rather than anything on this node.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "WebFormGenerator":
					// Objects created by the wizard default to the responsive generator and all
					// others to the plain layout generator. IsVisibleProperty uses this choice to
					// decide which of the two layout object properties is shown.
					bool bFromWizard = ((FormDesignerPart)this.Part).KBObject.IsFromWizard();
					value = (bFromWizard ? WebFormGenerators_Enum.ResponsiveLayout : WebFormGenerators_Enum.Layout);
					return true;
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.Default;
					return true;
				case "IncludeInMenu":
					// IncludeInMenu defaults to true when the panel has no rules part, no
					// signature list, or an empty one. For example, a panel whose rules declare
					// one signature gets false, while a panel with zero signatures gets true.
					WebPanel kbObject = ((FormDesignerPart)this.Part).GetKBObject() as WebPanel;
					value = (kbObject.RulesPart == null || kbObject.RulesPart.Signatures == null || kbObject.RulesPart.Signatures.Count == 0);
					return true;
				case "ActivityLogValue":
					// The activity log setting is computed from the KB object by
					// ActivityLogValue.GetValue and is not read from this node's own properties.
					value = ActivityLogValue.GetValue(((FormDesignerPart)this.Part).GetKBObject());
					return true;
			}
			// Reached only when no case matched, because each case above returns. The message
			// includes the property name and this node's caption for the user.
			throw new WebPanelDesignerException(String.Format(Constants.MSG_UnsupportedProperty, propertyName, this.BuildCaptionForUserError()));
		}

		// The visibility resolver names ActivityLogValue. Separately, IsVisibleProperty below
		// hides this property unless the activity log is active.
		[NodePropertyDefinition()]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
		{ 
			// The collection is stored in the node's property bag under the key
			// "ActivityLogItems". That key must match the name IsVisibleProperty switches on, or
			// the visibility check throws.
			get{ return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>("ActivityLogItems"); }
			set{ SetPropertyValue("ActivityLogItems", value); }
		}

		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Unlike ActivityLogItems, reads and writes go through the static
			// ActivityLogClassProperty definition. That definition decides how the value is stored
			// in and read from this node's Properties.
			get{ return WebFormNodeActivityLogClassProperty.ActivityLogClassProperty.GetValue(this.Properties); }
			set{ WebFormNodeActivityLogClassProperty.ActivityLogClassProperty.SetValue(this.Properties, value); }
		}

		// Returns whether the named property should be shown. Names without a case throw rather
		// than defaulting to visible, so a newly added property that resolves visibility here
		// needs its own case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "LayoutObject":
					// Reads WebFormGenerator from the part's root node rather than from this
					// instance. Because the two conditions are exact opposites, exactly one of
					// LayoutObject and ResponsiveLayoutObject is visible at any time. For example,
					// with ResponsiveLayout chosen, LayoutObject returns false and
					// ResponsiveLayoutObject returns true.
					return (((FormDesignerPart)this.Part).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveLayout;
				case "ResponsiveLayoutObject":
					return (((FormDesignerPart)this.Part).RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayout;
				case "WizardMainPanel":
					// The wizard main panel property is shown only once it holds a value.
					return WizardMainPanel != null;
				case "ActivityLogValue":
					// Availability is checked on the KB object taken from the supplied property
					// bag, not on this node's Part.
					return propertyBag.GetKBObject().IsActivityLogAvailable();
				case "ActivityLogDefaultItems":
					// Both ActivityLogDefaultItems and ActivityLogItems depend on the static
					// IsActivityLogActive call, which takes no argument from this node. As a
					// result, the two properties are shown or hidden together.
					return ActivityLogValue.IsActivityLogActive();
				case "ActivityLogItems":
					return ActivityLogValue.IsActivityLogActive();
				default:
					// Uses the same exception and message format as GetDefaultValue for names
					// without a case.
					throw new WebPanelDesignerException(String.Format(Constants.MSG_UnsupportedProperty, propertyName, this.BuildCaptionForUserError()));
			}
		}
	}
}
