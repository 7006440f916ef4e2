/*
 * Describes the designer node for the web form of a web panel built with the WebPanelBuilder
 * generator, declared partial. Class attributes register the controls, variables and methods the
 * node adds to the generated panel. ActivityLogItems is kept in the node's own property bag, while
 * ActivityLogClass is read and written through the shared WebPanelDesignerObjectProperties
 * definition against the node's connector. GetDefaultValue builds defaults for a fixed set of
 * property names from the parent part's WebPanelDesignerSettings, the underlying KB object or the
 * model environment. IsVisibleProperty decides which properties the property grid shows, partly
 * from the parent node's generator choice. Both methods throw WebPanelDesignerException for any
 * name they do not handle.
 */
using System;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Query;
using Artech.Udm.Framework.Services;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common.Navigation;
using Jalnora.SELDAZO.Common.WorkWithPlus;
using Jalnora.SELDAZO.Common.Comparers;
using Jalnora.SELDAZO.Common.Formatters;

using Jalnora.SELDAZO.Common.UI.Consts;
using Jalnora.SELDAZO.Common.Configuration;
using Jalnora.SELDAZO.Common.Properties.Bags;

using LanviRa.Utils.XVL;
using LanviRa.Utils.UI;
using LanviRa.Utils.Xml;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.ValueObjects;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.CreationGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserInterfaceGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Section;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModalWindow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModalEventsProcessor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ApplicationNode;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Elements;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.UserInterfaceExtensibility;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.Common.Helpers.Questions;
using Jalnora.SELDAZO.Common.Helpers.ProgramBuilder;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// All nine ControlDef entries share the Web | HTML type flags, Unnecessary visibility and a
	// true last argument, and differ only in key and generated control name; the VariableDef and
	// MethodDef entries below follow the same key-then-generated-name pattern, and three variable
	// names contain an {InternalName} placeholder.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Web | ControlType_Enum.HTML, ControlVisibilityType_Enum.Unnecessary, "PopOver_UC", true)]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Server, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Server, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Server, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Server, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Server, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Server, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Both, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Server, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Server, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Server, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Server, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Server, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Server, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Server, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Both, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Server, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Both, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Both, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Both, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Server, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Both, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Server, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Server, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Both, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Server, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Server, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Server, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Server, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Server, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Server, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Server, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Server, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Client, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Client, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Java, MethodVisibilityType_Enum.Client, "'U_OpenPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Web, MethodVisibilityType_Enum.Server, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Web, MethodVisibilityType_Enum.Server, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Web, MethodVisibilityType_Enum.Server, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Web, MethodVisibilityType_Enum.Server, "'ConfirmYes'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Java, MethodVisibilityType_Enum.Client, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Web, MethodVisibilityType_Enum.Server, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Web, MethodVisibilityType_Enum.Both, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Server, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Server, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Server, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Server, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Server, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Server, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Server, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Server, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Server, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Server, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Server, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Declares the activity log item list as a node property whose visibility is resolved
		// through the ActivityLogValue entry, which IsVisibleProperty answers by returning
		// this.ActivityLogValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			get
			{ return base.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			// Stores the collection under the same "ActivityLogItems" key the getter reads, so the
			// two names must stay in step.
			set
			{ this.SetPropertyValue("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, this value is not held in this node's bag: both accessors
		// delegate to WebPanelDesignerObjectProperties.ActivityLogClass, passing the connector
		// cast with "as" to WebFormNode.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get
			{ return WebPanelDesignerObjectProperties.ActivityLogClass.GetValue(base.Connector as WebFormNode); }
			set
			{ WebPanelDesignerObjectProperties.ActivityLogClass.SetValue(base.Connector as WebFormNode, value); }
		}
		// Fills value for each supported property name and returns true; there is no path that
		// returns false, so a name outside the switch reaches the throw at the end instead.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "SetMasterPage":
					// The master page default is taken from the designer settings of the part that
					// owns this node, so changing those settings changes the default for every
					// node that has not set its own value.
					value = this.ParentPart.GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;

				case "TransactionName":
					// TransactionName defaults to whatever EntityName holds in the property bag
					// passed in, not in this node's own bag; if EntityName is unset there, the
					// default is whatever GetPropertyValue returns for it.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "LayoutObject":
					// Non-responsive layout defaults to the settings' Render value; the responsive
					// counterpart below uses ResponsiveRender, mirroring the split
					// IsVisibleProperty makes between the two properties.
					value = this.ParentPart.GetSettingsProperties<WebPanelDesignerSettings>().Render;
					return true;

				case "ResponsiveLayoutObject":
					value = this.ParentPart.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveRender;
					return true;

				case "IncludeInMenu":
					// IncludeInMenu defaults to true only when the web panel has no rules, no
					// signatures collection, or an empty one; for example, zero signatures gives
					// true and one signature gives false.
					WebPanel webPanel = this.ParentPart.KBObject as WebPanel;
					value = (webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0);
					return true;

				case "ActivityLogValue":
					// The activity log flag default is read from the KB object's own
					// ActivityLogValue property, so the node follows the object-level setting
					// until overridden.
					value = ((Property<ActivityLogValue>)WebPanelDesignerObjectProperties.ActivityLogValue).GetValue(this.ParentPart.KBObject);
					return true;

				case "ActivityLogDefaultItems":
					// When activity logging is on, the default item set is TimeStamp.
					value = ActivityLogDefaultItems.TimeStamp;
					return true;

				case "WebFormGenerator":
					// Chooses the generator from the model's language: CSharp for a C#
					// environment, and Java for every other language, since the test checks only
					// for CSharp.
					bool isCSharp = (this.Model.Environment.Language == eLanguage.CSharp);
					value = isCSharp ? WebFormGenerators_Enum.CSharp : WebFormGenerators_Enum.Java;
					return true;
			}
			// Reached for every name not in the switch; the message carries the property name and
			// this node's QualifiedName so the failing lookup can be identified.
			throw new WebPanelDesignerException(ExceptionMessages.STR_ExFR_PropertyNotSupported(propertyName, this.QualifiedName));
		}

		// Answers visibility for the listed property names only; any other name throws rather than
		// defaulting to visible or hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ActivityLogValue":
					// ActivityLogValue is always shown so logging can be switched on or off;
					// ActivityLogItems and ActivityLogDefaultItems are shown only while it is on.
					return true;
				// Item list visibility tracks the activity log flag, so turning logging off hides
				// the list without clearing its stored items.
				case "ActivityLogItems":
					return this.ActivityLogValue;
				case "LayoutObject":
					// LayoutObject is shown only under a parent WebFormNode whose generator is not
					// CSharp; a node without such a parent hides it.
					WebFormNode parentNode = this.Parent as WebFormNode;
					if (parentNode == null) return false;
					return parentNode.WebFormGenerator != WebFormGenerators_Enum.CSharp;
				// This is the complement of LayoutObject: with a Java parent generator
				// LayoutObject shows and ResponsiveLayoutObject hides, with a CSharp parent the
				// reverse holds, and with no WebFormNode parent both are hidden.
				case "ResponsiveLayoutObject":
					WebFormNode parentNodeResponsive = this.Parent as WebFormNode;
					if (parentNodeResponsive == null) return false;
					return parentNodeResponsive.WebFormGenerator == WebFormGenerators_Enum.CSharp;
				// The wizard main panel entry appears only once a panel has been assigned, so a
				// null value keeps it out of the grid.
				case "WizardMainPanel":
					return (this.WizardMainPanel != null);
				// Default log items share the visibility rule of ActivityLogItems, so both appear
				// and disappear together when ActivityLogValue changes.
				case "ActivityLogDefaultItems":
					return this.ActivityLogValue;
			}
			// Same failure as in GetDefaultValue, so a property name added to one switch without
			// the other surfaces as an exception at runtime.
			throw new WebPanelDesignerException(ExceptionMessages.STR_ExFR_PropertyNotSupported(propertyName, this.QualifiedName));
		}
	}
}
