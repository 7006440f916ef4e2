/*
 * Answers two questions the designer asks about this web panel root node's properties: what
 * default value a named property takes, and whether it is shown. Both methods switch on the
 * property name and throw a WebPanelDesignerException naming the property and the node's full name
 * for any name they don't list. Any property routed to them therefore needs a case in each method
 * it reaches. Defaults come from the node's own state, the owning KB object's rules, the designer
 * part's WebPanelDesignerSettings, or another value in the same property bag. Activity-log
 * visibility is chained: ActivityLogValue is shown only when advanced logging is active, and the
 * item properties only when ActivityLogValue is Yes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Options;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Options;
using Artech.Genexus.Common.Objects.SD.CSharpModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.DataModel;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Framework.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EventsGeneration;
using Jalnora.SELDAZO.ObjectDesigner.Commands.UDP;
using Jalnora.SELDAZO.ObjectDesigner.Interop.StructuralGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.FileGenExtensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.WcfUI.Registration;
using LanviRa.Resources;
using Properties = Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WPCommonCode;
using Jalnora.SELDAZO.ObjectDesigner.VariablesMapping;
using Jalnora.SELDAZO.ObjectDesigner.CodeParse;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties.Combo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list registers the node as "WebForm" with Title as its caption property and
	// internal name hidden. It then pairs each variable, method and control key with the generated
	// name given as a string argument.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("Message", VariableVisibilityType_Enum.Dynamic, "Message", false)]
	[VariableDef("OutFile")]
	[VariableDef("Window", VariableVisibilityType_Enum.Dynamic, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Dynamic, "HttpRequest", false)]
	[VariableDef("Session")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Dynamic, "ServerNowVariable", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Dynamic, "ServerDateVariable", true)]
	[VariableDef("Guid")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Dynamic, "SavedGridView", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Dynamic, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Dynamic, "ModalEventProgramName", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Dynamic, "ModalWindowOrigin", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Dynamic, "GridConfiguration", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Dynamic, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Dynamic, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Dynamic, "GridColumnSelectedByDefault", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Dynamic, "FoundColumn", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Dynamic, "PopOverSelectedUrl", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Dynamic, "AttributeName", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Dynamic, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Dynamic, "GridStateFilterValue", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Dynamic, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Dynamic, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Dynamic, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Dynamic, "WizardStepCompleted", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Dynamic, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Dynamic, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Dynamic, "TrnContextAtt", false)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Dynamic, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Dynamic, "PopOverControlsItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Dynamic, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Dynamic, "ConfirmationRequired", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Dynamic, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Dynamic, "K2BFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Dynamic, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]

	[ControlDef("PopOverSection", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ComplexControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Every listed name sets value and returns true, so no path returns false; an unlisted
		// name throws instead. The method never reads an existing value from the bag except
		// EntityName, so the result depends only on the node, its part and that one entry.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Set only in the WebFormGenerator case; the other cases leave it unassigned.
			bool isExternal;

			switch (propertyName)
			{
				// Tracks the item collection: an empty ActivityLogItems gives Default, and a
				// collection with one or more items gives Yes.
				case "ActivityLogValue":
					value = this.ActivityLogItems.IsEmpty ? ActivityLogValue.Default : ActivityLogValue.Yes;
					return true;

				// True when the part's KB object is not a WebPanel, or the panel has no rules, no
				// signature list or zero signatures. For example, a panel with one signature
				// defaults to false and one with none defaults to true.
				case "IncludeInMenu":
					WebPanel panel = Part.KBObject as WebPanel;
					value = (panel == null || panel.Rules == null || panel.Rules.Signatures == null || panel.Rules.Signatures.Count == 0);
					return true;

				// This case and the next two read the same WebPanelDesignerSettings from the part.
				// The explicit cast throws InvalidCastException if the part is not a
				// FormDesignerPart.
				case "SetMasterPage":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;

				case "LayoutObject":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;

				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;

				// External objects default to External and all others to Framework.
				// IsVisibleProperty reads the resulting WebFormGenerator to pick which layout
				// property to show, so this default also decides the initial layout choice.
				case "WebFormGenerator":
					isExternal = this.IsExternalObject;
					value = (isExternal ? WebFormGenerators_Enum.External : WebFormGenerators_Enum.Framework);
					return true;

				// Copies whatever EntityName holds in the same bag, so the default transaction
				// name follows the entity name. A missing EntityName yields whatever
				// GetPropertyValue returns for it.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				// A fixed default that depends on no other state.
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.DateAndUser;
					return true;
			}

			// Reached for any property without a case above. A new property that reports a
			// computed default must get a case here, or the designer call fails with this
			// exception.
			throw new WebPanelDesignerException(WebPanelResources.GetPropertyMustBeHandled(propertyName, this.FullName));
		}

		// Each case returns a flag computed from this node's current property values, except
		// ActivityLogValue, which asks the passed bag. As in GetDefaultValue, an unlisted name
		// throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// LayoutObject and ResponsiveLayoutObject are mutually exclusive: exactly one is
				// visible, chosen by whether this node's generator is External.
				case "LayoutObject":
					// These two cases read this node's own generator setting, so they work for a
					// root node that has no parent.
					return this.WebFormGenerator != WebFormGenerators_Enum.External;
				case "ResponsiveLayoutObject":
					return this.WebFormGenerator == WebFormGenerators_Enum.External;
				// Shown only when a wizard main panel is set; a null value hides the property.
				case "WizardMainPanel":
					return this.WizardMainPanel != null;
				// Depends only on the bag, not on this node's state, so it stays hidden whenever
				// advanced logging is inactive for that bag.
				case "ActivityLogValue": 
					return AdvanceLoggingHelper.IsAdvanceLoggingActive(propertyBag);
				// Both names fall through to the same test, so the items list and its
				// default-items setting appear and disappear together. Any ActivityLogValue other
				// than Yes, including Default, hides both.
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return this.ActivityLogValue == ActivityLogValue.Yes;
			}

			// Same failure as in GetDefaultValue; a property with a visibility rule must be listed
			// in the switch above.
			throw new WebPanelDesignerException(WebPanelResources.GetPropertyMustBeHandled(propertyName, this.FullName));
		}

		// An auto-property, so its value lives in the compiler-backed field. It is not read or
		// written through GetPropertyValue/SetPropertyValue as ActivityLogItems is. Its designer
		// behavior comes from WebFormNodeActivityLogClassProperty.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass { get; set; }

		// Grouped under the "K2B Activity Log" category with ActivityLogValue given to the
		// visibility resolver. This matches the ActivityLogItems case in IsVisibleProperty, which
		// shows the list only when ActivityLogValue is Yes.
		[NodePropertyDefinition]
		[Category("K2B Activity Log"), BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The value is kept in the node's property storage under the "ActivityLogItems" key.
			// The same key is used by the setter, and GetDefaultValue reads it through this getter
			// to derive ActivityLogValue. Renaming the key without changing both accessors would
			// split reads from writes.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}
	}
}
