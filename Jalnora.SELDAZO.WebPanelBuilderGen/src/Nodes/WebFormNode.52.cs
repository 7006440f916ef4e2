/*
 * Acts as the root node of a web panel designer. Its attributes declare the events, subroutines,
 * variables and controls the node works with, and its properties keep activity-log data in the
 * node's property bag. GetDefaultValue supplies default values for a fixed set of property names,
 * read from the part's WebPanelDesignerSettings, the underlying KB object or the property bag it
 * is given. IsVisibleProperty decides which of those properties are shown, several of them
 * depending on the root node's WebFormGenerator and on ActivityLogValue. Both methods throw
 * WebPanelDesignerException for any name they do not handle, so a new property that needs a
 * default or a visibility rule must get a case in the matching switch.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Mapping;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Template;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LanviRa.Utils;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Core.UI.Common.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Node;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.PrimitiveValue;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.UI;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers.DataSource;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.Window;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.Confirm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.GridState;
using Jalnora.SELDAZO.Common.Helpers.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.WidgetMobile;
using Jalnora.SELDAZO.Common.Helpers.Tab;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Validations;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Helpers.Validations;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef names a key first and then, where given, a
	// visibility and a name string; the key and the name can differ, for example the
	// ContextualHelpControlsList key maps to ControlsList and StepCompleted maps to
	// WizardStepCompleted, while a few VariableDef entries give only the key.
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	public partial class WebFormNode :
		BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IVariablesDefinitionGenerator,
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

		// Whether this property is shown is decided by IsVisibleProperty's ActivityLogItems case,
		// which passes the current ActivityLogValue to WBHelper.ActivityLogItemsVisible.
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		[NodePropertyDefinition]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The bag key is the literal "ActivityLogItems", so renaming the property without
			// changing both strings would split reads and writes from what is stored.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, this value goes through a property-definition object that reads
		// and writes this.Properties, rather than through GetPropertyValue and SetPropertyValue.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return GetActivityLogClassProperty().GetValue(this.Properties); }
			set { GetActivityLogClassProperty().SetValue(this.Properties, value); }
		}

		// Every handled name sets value and returns true, so this method never returns false; an
		// unhandled name reaches the throw at the end. The settings-based cases cast Part to
		// FormDesignerPart, so Part must be of that type for them to work.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The master-page default follows the UseMasterPage designer setting.
				case "SetMasterPage":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().UseMasterPage;
					return true;
				case "LayoutObject":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				// The activity-log default is read from the KB object behind the part, not from
				// the designer settings.
				case "ActivityLogValue":
					value = GetActivityLogProperty().GetValue(Part.KBObject);
					return true;
				// The default is whatever default(ActivityLogDefaultItems) gives: zero for a value
				// type, null for a reference type.
				case "ActivityLogDefaultItems":
					value = default(ActivityLogDefaultItems);
					return true;
				// This default comes from the CreateObject setting, not from the LayoutObject
				// setting used two cases above.
				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().CreateObject;
					return true;
				// For example, when IsSmartDevicesWeb returns true for TransactionMember, the
				// default is WorkWithDevicesExtensions; IsVisibleProperty then shows
				// ResponsiveLayoutObject and hides LayoutObject.
				case "WebFormGenerator":
					bool useSmartDevices = FactoryPatternHelper.IsSmartDevicesWeb(TransactionMember);
					value = useSmartDevices ? WebFormGenerators_Enum.WorkWithDevicesExtensions : WebFormGenerators_Enum.WorkWithWeb;
					return true;
				// The default is taken from EntityName in the property bag passed in, not from
				// this node's own properties.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				// Part.KBObject is expected to be a WebPanel here, because its Rules are read
				// right after the as-cast.
				case "IncludeInMenu":
					WebPanel webpanel = Part.KBObject as WebPanel;
					// True only when the panel has no rules, no signatures or an empty signature
					// list. A panel with one parm signature gets false, and a panel with no
					// signatures gets true.
					value = (webpanel.Rules == null || webpanel.Rules.Signatures == null || webpanel.Rules.Signatures.Count == 0);
					return true;
			}

			// The message is built from Constants.PropertyDoesNotExist, the requested property
			// name and this node's Name.
			throw new WebPanelDesignerException(String.Format(Constants.PropertyDoesNotExist, propertyName, Name));
		}

		// Returns a bool for each handled property name. A name with no case falls to the default
		// branch and throws instead of being treated as visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The generator is read from the part's root node rather than from this node. The
				// two layout cases test the same value in opposite ways, so of LayoutObject and
				// ResponsiveLayoutObject exactly one is visible at a time.
				case "LayoutObject":
					return (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWithDevicesExtensions;
				case "ResponsiveLayoutObject":
					return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWithDevicesExtensions;
				// The wizard main panel is shown only while it already has a value, so it stays
				// hidden while null.
				case "WizardMainPanel":
					return WizardMainPanel != null;
				// Visibility depends on TransactionName, whose default comes from EntityName.
				// Through it, the activity-log items below also depend on the transaction.
				case "ActivityLogValue":
					return WBHelper.ActivityLogSupportedByEntity(TransactionName);
				// Both item properties share one check on the current ActivityLogValue, so they
				// are always shown or hidden together.
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					return WBHelper.ActivityLogItemsVisible(ActivityLogValue);
				// Unhandled names throw the same exception and message as GetDefaultValue.
				default:
					throw new WebPanelDesignerException(String.Format(Constants.PropertyDoesNotExist, propertyName, Name));
			}
		}

	}
}
