/*
 * Supplies designer-time defaults and visibility rules for the properties of a web form root node,
 * and exposes its activity log settings. The activity log values live in the node's property bag,
 * one accessed by string key and the other through a shared property definition object.
 * GetDefaultValue and IsVisibleProperty each dispatch on the property name. They draw on the
 * designer part's WebPanelDesignerSettings, the node's generator output and the underlying KB
 * object. Both methods throw a WebPanelDesignerException for any name they do not handle, so every
 * property routed to them must have a matching case.
 */
#region Using Directives
using System;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Options;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.UserControl;
using Jalnora.SELDAZO.Common.SmartDevices.EntityApi;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Drawing.Design;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormLibrary.Wizard;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Errors;
using LanviRa.Utils;
using SELDAZO.Packages.Editors.UI.Helpers.FormSizeDesigner;
using SELDAZO.Packages.Editors.UI.Common.FormSizeDesigner;
using Jalnora.SELDAZO.Common.ExceptionHandling;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForms;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef attribute pairs a logical name with the generated
	// name given by VariableName or the positional string. Three variable names carry the
	// {InternalName} placeholder, so changing a logical name here also means updating every lookup
	// that uses it.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Commit, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
	[MethodDef("RefreshPage", MethodType_Enum.Commit, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Commit, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Commit, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]

	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "Start", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("GlobalWizardConfirm", VariableName = "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "PopOver_UC.ClearComponent")]
	[MethodDef("ConfirmDialogOK", VariableName = "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", VariableName = "K2BT_ConfirmDialog.OnCancelClicked")]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", VariableName = "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", VariableName = "PopOver_Section")]
	[ControlDef("PopOverUserControlName", VariableName = "PopOver_UC")]
	[ControlDef("PopOverWebComponent", VariableName = "PopOver_WC")]
	[ControlDef("ConditionalConfirmDialog", VariableName = "K2BT_ConfirmDialog")]
	[ControlDef("LineSeparatorUserControl", VariableName = "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", VariableName = "ContextHelpUserControl")]
	[ControlDef("ModalWindow", VariableName="K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", VariableName="K2BT_ModalWindowComponent")]
	[MethodDef("ConfirmYes", VariableName = "'ConfirmYes'")]
	[MethodDef("ConfirmNo", VariableName = "'ConfirmNo'")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Layout, "K2BT_ModalWindow.OnClose")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridState", VariableName="GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, VariableName="LineSeparatorControlsListItem")]
	[VariableDef("WizardData", VariableName="WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, VariableName="WizardStepCompleted")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("LineSeparatorControlsList", VariableName="LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableName="ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, VariableName="ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableName="MultiRowCurrentIndex")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableName="InCollection")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ActivityListItem", VariableName="ActivityListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ConfirmationSubId", VariableName="ConfirmationSubId")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, VariableName="GridColumnSelectedByDefault")]
	[VariableDef("ActivityList", VariableName="ActivityList")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, VariableName="MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, VariableName="SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, VariableName="SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, VariableName="PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, VariableName="PopOverControlsItem")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public Properties

		// The visibility of this property is tied to the ActivityLogValue key, which
		// GetDefaultValue and IsVisibleProperty also handle.
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Description("Activity log items")]
		[NodePropertyDefinition]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The key "ActivityLogItems" must match the string that IsVisibleProperty tests, or
			// the visibility check will not line up with this property.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, storage here goes through the singleton definition object,
		// which reads and writes this.Properties itself rather than using a string key in this
		// class.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(this.Properties); }
			set { WebFormNodeActivityLogClassProperty.Instance.SetValue(this.Properties, value); }
		}

		#endregion

		#region Public Methods

		// Every handled name assigns value and returns true; unknown names throw instead of
		// returning false, so callers never see a false result from this method.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "WebFormGenerator":
					// For example, a node with existing unmodifiable generator output defaults to
					// Standard, while a node without any defaults to SmartDevicesPretty.
					bool hasUnmodifiableGeneratorOutput = (UnmodifiableGeneratorOutput != null);
					value = (hasUnmodifiableGeneratorOutput ? WebFormGenerators_Enum.Standard : WebFormGenerators_Enum.SmartDevicesPretty);
					return true;

				case "LayoutObject":
					// The cast requires DesignerPart to be a WebPanelDesignerPart; any other part
					// type raises InvalidCastException here and in the two cases below.
					value = ((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;

				case "ResponsiveLayoutObject":
					value = ((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;

				case "TransactionName":
					// The default is read from the property bag passed in, not from this node's
					// own properties, so the caller's bag must already hold EntityName.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "SetMasterPage":
					// The master page choice is computed by the standard generator from the same
					// designer settings used for the layout objects.
					value = WebFormStandardGenerator.GetSetMasterPage(((WebPanelDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>());
					return true;

				case "IncludeInMenu":
					// The as-cast yields null when KBObject is not a WebPanel, which the next line
					// treats as eligible for the menu.
					WebPanel  kbObject = KBObject as WebPanel;
					// The value is true when there is no web panel, no rules, no signatures, or an
					// empty signature list. For example, a web panel whose rules hold two
					// signatures gives Count == 2 and so false.
					value = (kbObject == null || kbObject.Rules == null || kbObject.Rules.Signatures == null || kbObject.Rules.Signatures.Count == 0);
					return true;

				case "ActivityLogValue":
					// The value is derived from the current KB object rather than from the
					// property bag passed in.
					value = ActivityLogValue.GetValue(KBObject);
					return true;

				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.None;
					return true;
			}

			// The message includes both the unmatched name and this type's full name, which helps
			// trace which property lacks a default.
			throw new WebPanelDesignerException(string.Format(Messages.DefaultPropertyValueNotFound, propertyName, GetType().FullName));
		}
		
		// Like GetDefaultValue, this only returns for listed names and throws for the rest.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// The generator is read from the top parent WebFormNode, not from this node.
					// LayoutObject and ResponsiveLayoutObject use opposite tests, so exactly one
					// of them is visible: Standard shows ResponsiveLayoutObject and any other
					// generator shows LayoutObject.
					return (this.GetTopParent<WebFormNode>().WebFormGenerator != WebFormGenerators_Enum.Standard);

				case "ResponsiveLayoutObject":
					return (this.GetTopParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.Standard);

				case "WizardMainPanel":
					// The wizard panel property only appears once a value has been set.
					return WizardMainPanel != null;

				case "ActivityLogValue":
					return ActivityLogValue != null;

				case "ActivityLogDefaultItems":
				// Both activity log property names share one test, so the default items setting
				// and the items collection are shown or hidden together.
				case "ActivityLogItems":
					return ActivityLogItems != null;

			}
			// Any property routed here without a case fails at designer time, so a newly added
			// property must also get a visibility case.
			throw new WebPanelDesignerException(string.Format(Errors.Messages.PROPERTY_NOT_VALIDATED_FOR_VISIBILITY, propertyName, GetType().FullName));
		}
		#endregion
	}
}
