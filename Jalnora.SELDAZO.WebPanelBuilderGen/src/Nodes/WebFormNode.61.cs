/*
 * Describes a web form as a designer root node for the panel generator. Class-level attributes
 * declare the variables, controls and events the generator may emit, while the members here serve
 * the property grid. GetDefaultValue supplies a value for a property by name, drawing on the
 * entity name, the KB object's rules and the WebPanelDesignerSettings. IsVisibleProperty decides
 * which properties the grid shows. Both methods switch on the property name and throw
 * WebPanelDesignerException for any name they do not list. The activity log properties form a
 * visibility chain: LogUserActivity gates ActivityLogValue, whose Exists flag gates the two item
 * properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Clients;
using Artech.Architecture.UI.Framework.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.ProTOOL.Nodes;
using Jalnora.SELDAZO.Common.Variables;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Localization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Windows.Forms;
using LanviRa.Utils;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignItems;
using Jalnora.SELDAZO.Common.Helpers.WebPanel;
using System.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Designer.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.WebControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers.Responsive;
using Artech.Genexus.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition attribute registers this node as WebForm with a web panel icon, hides its
	// internal name and takes its caption from the Title property. The attribute list below is
	// declarative only: each VariableDef, ControlDef or MethodDef entry pairs a key with the name
	// the generator uses, plus a visibility value such as Local_Variable, Protected_Control or
	// Shared_Method. The three filter-value entries embed an {InternalName} placeholder in their
	// names, unlike the fixed names elsewhere. Some VariableDef entries give only a key.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "ActivityList", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "ActivityListItem", true)]

	//Variables for GridState Command
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridStateFilterValue", true)]

	// Variables for webformgenerator:wizard

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "WizardStepCompleted", true)]

	//Variables order
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridConfiguration", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "CurrentColumn", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "MultipleFilterItem_{InternalName}", true)]

	//Activity log
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ServerDateVariable", true)]//Local
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ServerNowVariable", true)]

	// PopOver

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "PopOver_WC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "PopOver_UC.ClearComponent", true)]

	//Command names
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Guid")]

	//Activity log
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Session")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]


	//HttpRequest
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "ConfirmationSubId", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("OutFile")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "InCollection", true)]

	//Row Management
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected_Variable, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "LineSeparatorUserControl", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ModalEventReturnValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local_Variable, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "K2BT_ModalWindowComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "K2BT_ModalWindow", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected_Control, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "K2BT_ModalWindow.OnClose", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected_Method, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected_Method, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected_Method, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected_Method, "K2BT_ConfirmDialog.OnCancelClicked", true)]

	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected_Method, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public_Method, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared_Method, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public_Method, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public_Method, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public_Method, "'U_StartPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Activity
		// Items of the activity log, stored in the node's property bag under the key
		// ActivityLogItems. The visible-resolver attribute names ActivityLogValue, and
		// IsVisibleProperty shows this property only while ActivityLogValue.Exists is true.
		[NodePropertyDefinition]
		[System.ComponentModel.Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[System.ComponentModel.Description("Activity log items")]
		public LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems
		{
			get
			{
				// The string key must match the one the setter writes, since both accessors
				// address the same bag entry; a mismatch would make the getter return a value
				// other than the one the setter stored.
				return GetPropertyValue<LanviRa.Utils.ActivityLogItemsCollection>("ActivityLogItems");
			}
			set
			{
				SetPropertyValue("ActivityLogItems", value);
			}
		}

		// Unlike ActivityLogItems, this property does not use a string key. Its accessors delegate
		// to the static ActivityLogClassProperty helper, passing the node's Properties bag, and
		// the attribute names WebFormNodeActivityLogClassProperty as its definition type.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			get { return ActivityLogClassProperty.GetValue(Properties); }
			set { ActivityLogClassProperty.SetValue(Properties, value);}
		}
		#endregion

		// Answers the designer's request for a property's default, chosen by name. Every listed
		// case assigns the out value and returns true. Only the TransactionName case reads the bag
		// passed in; the others use this node, its KB object or the designer settings.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "WebFormGenerator":
					{
						// IsTransaction judges the entity by EntityName. Whatever generator ends
						// up on the node, this default or a value the user sets, is the value
						// IsVisibleProperty tests to choose between the two layout properties.
						bool isTransaction = IsTransaction(EntityName);
						// Example: if EntityName names a transaction, the default is AsPage, so
						// ResponsiveLayoutObject becomes the visible layout. Otherwise the default
						// is AsWebComponent, and LayoutObject is shown instead.
						if (isTransaction)
						{
							value = WebFormGenerators_Enum.AsPage;
						}
						else
						{
							value = WebFormGenerators_Enum.AsWebComponent;
						}
						return true;
					}
				case "IncludeInMenu":
					WebPanel webpanel = KBObject as WebPanel;
					// The null checks run left to right and short-circuit, so Signatures.Length is
					// read only when both Rules and Signatures exist. The default is true when
					// there are no rules, no signatures array, or an empty one. Example: a panel
					// whose rules hold one signature gets false.
					value = webpanel.Rules == null || webpanel.Rules.Signatures == null || webpanel.Rules.Signatures.Length == 0;
					return true;
				case "ActivityLogValue":
					// Unlike the other cases, this default is read from the KB object rather than
					// from the node's bag, through the static ActivityLogValueProperty helper.
					value = ActivityLogValueProperty.GetValue(KBObject);
					return true;
				case "TransactionName":
					// Read from the bag passed in rather than from this node's EntityName member,
					// so TransactionName defaults to whatever entity name that bag holds.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "LayoutObject":
					// Each call fetches the WebPanelDesignerSettings anew and derives the layout
					// from them; nothing is cached on the node here.
					value = GetDefaultLayoutObject(GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "SetMasterPage":
					// Same pattern as LayoutObject: the master page default comes from a fresh
					// read of the designer settings.
					value = GetDefaultSetMasterPage(GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "ResponsiveLayoutObject":
					// The responsive layout default is resolved from the settings, just like
					// LayoutObject. Only one of the two is visible at a time, depending on the
					// node's generator.
					value = GetDefaultResponsiveLayoutObject(GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "ActivityLogDefaultItems":
					// The default-items choice starts at None. It is shown only when
					// ActivityLogValue.Exists is true, per IsVisibleProperty.
					value = ActivityLogDefaultItems.None;
					return true;
				// Any other name throws, with the property name and this node's InternalName
				// formatted into the message. A property whose default is routed here therefore
				// needs its own case, or asking for its default fails.
				default:
					// to be sure that it is not used
					throw new WebPanelDesignerException(String.Format(WebFormNodeResources.NOT_IMPLEMENTED_DEFAULT_VALUE, propertyName, InternalName));
			}
		}

		// Decides, by property name, whether the grid shows a property. Most cases read this
		// node's current values. Only ActivityLogValue reads the bag passed in. Every listed name
		// yields a bool; any other name throws. Example: with LogUserActivity unchecked,
		// ActivityLogValue is hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// LayoutObject is decided by this node's own WebFormGenerator. It is shown
					// only when this node is not generated as a page. The
					// ResponsiveLayoutObject case below tests the same value the opposite way, so
					// exactly one of the two layout properties is ever visible.
					return this.WebFormGenerator != Interop.WebFormGenerators_Enum.AsPage;
				case "ResponsiveLayoutObject":
					// This is the mirror of the LayoutObject rule: the responsive layout is shown
					// only when this node is generated as a page. Change both cases together, or
					// both layout properties could appear or both vanish.
					return this.WebFormGenerator == Interop.WebFormGenerators_Enum.AsPage;
				case "WizardMainPanel":
					// The wizard main panel property appears only once it holds a value; while it
					// is null, it stays hidden.
					return WizardMainPanel != null;
				case "ActivityLogValue":
					// Visible when Visible.FromBool of the bag's LogUserActivity flag equals
					// Visible.True. This is the first link of the activity log visibility chain;
					// the item properties below depend on ActivityLogValue in turn.
					return Visible.True == Visible.FromBool(propertyBag.GetPropertyValue<bool>("LogUserActivity"));
				// ActivityLogItems and ActivityLogDefaultItems share one test,
				// ActivityLogValue.Exists, so they appear and disappear together. Changing one
				// case without the other would show one without the other.
				case "ActivityLogItems":
					return ActivityLogValue.Exists;
				case "ActivityLogDefaultItems":
					return ActivityLogValue.Exists;
				default:
					// As in GetDefaultValue, unlisted names throw, here using the visibility
					// message resource. A new property routed to this method must get a case, or
					// showing the grid for this node fails.
					throw new WebPanelDesignerException(String.Format(WebFormNodeResources.NOT_IMPLEMENTED_VISIBILITY_PROPERTY, propertyName, InternalName));
			}
		}
	}
}
