/*
 * Declares, through class attributes, the controls, variables and server or client events that a
 * generated web form uses, and answers the designer's questions about this root node's properties.
 * The two activity log properties keep their values through the node's property machinery.
 * GetDefaultValue and IsVisibleProperty each switch on a property name and throw
 * WebPanelDesignerException for any name they do not handle. Several defaults come from the
 * WebPanelDesignerSettings of KBObject cast to FormDesignerPart, not from the node. Which layout
 * property is visible depends on WebFormGenerator, and that generator's default depends on
 * IsModern.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Extensions;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.GXSDT;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Expressions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.WizardCollectionItems;
using Jalnora.SELDAZO.Common.Helpers.Wizards;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerate;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.GXObjectUtils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, VariableDef and MethodDef attributes below each pair a key with a type, a
	// visibility and a name string. Names such as "MultipleFilterItem_{InternalName}" keep the
	// braces placeholder as literal text in the attribute, so any change to the name has to keep
	// the placeholder as written.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region GENERATOR.SAFE.ITEMS

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HtmlControl, ControlVisibilityType_Enum.Global, "PopOver_WC", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.CodeVarsGlobal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.CodeVarsGlobal, "ServerNowVariable", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.CodeVarsGlobal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.CodeVarsGlobal, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.CodeVarsGlobal, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.CodeVarsGlobal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.CodeVarsGlobal, "GridColumns", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.ClientUserDefined, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Global, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Global, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.ClientUserDefined, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.ClientUserDefined, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.ClientUserDefined, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	#endregion

	#region GENERATOR.UNSAFE.ITEMS

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.CodeVarsGlobal, "ModalEventProgramName", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.CodeVarsGlobal, "ConfirmationRequired", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.CodeVarsGlobal, "PopOverSelectedUrl", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.CodeVarsGlobal, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.CodeVarsGlobal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.CodeVarsGlobal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.CodeVarsGlobal, "WizardItemInCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.CodeVarsGlobal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.CodeVarsGlobal, "Window", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.CodeVarsGlobal, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.CodeVarsGlobal, "GridStateKey", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.CodeVarsGlobal, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.CodeVarsGlobal, "GridColumnSelectedByDefault", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.CodeVarsGlobal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.CodeVarsGlobal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.CodeVarsGlobal, "ControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.CodeVarsGlobal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.CodeVarsGlobal, "SavedGridView", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.CodeVarsGlobal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.CodeVarsGlobal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.CodeVarsGlobal, "ColumnTitle", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.CodeVarsGlobal, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.CodeVarsGlobal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.CodeVarsGlobal, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.CodeVarsGlobal, "ModalWindowOrigin", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.CodeVarsGlobal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.CodeVarsGlobal, "TrnContextAtt", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.CodeVarsGlobal, "ModalEventReturnValues", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.CodeVarsGlobal, "HttpRequest", false)]
	[MethodDef("Refresh", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Global, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.ServerEvent, MethodVisibilityType_Enum.Global, "K2BT_ConfirmDialog.OnCancelClicked", true)]

	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public Properties

		// The resolver points at ActivityLogValue, and IsVisibleProperty returns ActivityLogValue
		// for this name, so the item list is shown only while activity logging is on.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The value is stored and read under the literal key "ActivityLogItems", so renaming
			// the property also needs this string and the matching case in IsVisibleProperty to
			// change.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			// Writes go through the same string key as the getter, so both accessors must use
			// identical text or reads will miss the stored value.
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// Storage, defaulting and validation for this value sit in
		// WebFormNodeActivityLogClassProperty, not on the node.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Both accessors pass this node to the shared Instance, so one property object serves
			// every WebFormNode and keeps no per-node state of its own in these calls.
			get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(this); }
			set { WebFormNodeActivityLogClassProperty.Instance.SetValue(this, value); }
		}

		#endregion Public Properties

		#region IDisplayDefaultValues members

		// Returns true for every name it handles and never returns false, because unhandled names
		// throw. Each case assigns value before returning, which the out parameter requires.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "TransactionName":
					// The default transaction name copies EntityName from the same property bag,
					// so it is read from the bag each time a default is requested.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "IncludeInMenu":
					WebPanel webpanel = KBObject as WebPanel;
					// Defaults to true when the panel has no rules, no signatures, or an empty
					// signature list. For example, a panel with one parm signature gives Count 1
					// and so false. Short-circuit evaluation keeps Signatures from being read when
					// Rules is null.
					value = ((webpanel.Rules == null) || (webpanel.Rules.Signatures == null) || (webpanel.Rules.Signatures.Count == 0));
					return true;
				case "WebFormGenerator":
					// The default generator follows IsModern: SELDAZOCommands when it is true,
					// Classic otherwise. Changing this default also changes which of LayoutObject
					// and ResponsiveLayoutObject is shown.
					value = ((IsModern == true) ? WebFormGenerators_Enum.SELDAZOCommands : WebFormGenerators_Enum.Classic);
					return true;
				case "LayoutObject":
					// This default and the next two are read from the web panel designer settings
					// held by KBObject. Editing those settings therefore changes what these
					// defaults return.
					value = FormLayoutObject.GetValue(((FormDesignerPart)KBObject).GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "ResponsiveLayoutObject":
					value = ResponsiveLayoutObject.GetValue(((FormDesignerPart)KBObject).GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "SetMasterPage":
					// SetMasterPage reads the same settings object as the two layout cases,
					// through its own GetValue.
					value = SetMasterPage.GetValue(((FormDesignerPart)KBObject).GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "ActivityLogValue":
					// This value, read from KBObject, is what makes the activity log item
					// properties visible in IsVisibleProperty.
					value = ActivityLogValue.GetValue(KBObject);
					return true;
				case "ActivityLogDefaultItems":
					// A new activity log starts from the generic item that ActivityLogDefaultItems
					// supplies, not from an empty value.
					value = ActivityLogDefaultItems.NewGenericItem;
					return true;
			}
			// Reached only when no case matched. The message is built from the unknown name and
			// this node, so a new property that relies on a default needs its own case above.
			throw new WebPanelDesignerException(MsgRes.GetValueIsUnknown(propertyName, this));
		}

		#endregion IDisplayDefaultValues members

		#region IDisplayIsVisibleProperty member

		// Every property that asks this node about visibility must appear in the switch; any other
		// name throws instead of defaulting to visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Both activity log item properties share this check, so turning
					// ActivityLogValue off hides the defaults and the item list together.
					return ActivityLogValue;
				case "WizardMainPanel":
					// WizardMainPanel is shown only while it has no value; once it is set, the
					// property is hidden.
					return (WizardMainPanel == null);
				case "ResponsiveLayoutObject":
					// The check reads WebFormGenerator from the root node cast to WebFormNode, not
					// from this instance.
					return ((RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SELDAZOCommands);
				case "LayoutObject":
					// This is the exact opposite of the check above, so exactly one layout
					// property is visible at a time. With Classic, LayoutObject is shown and
					// ResponsiveLayoutObject is hidden; with SELDAZOCommands it is the reverse.
					return ((RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SELDAZOCommands);
				case "ActivityLogValue":
					// The activity log switch is hidden whenever HasSafeGenProperty reports true
					// for the given property bag.
					return !HasSafeGenProperty(propertyBag);
                default:
                    // Unknown names throw with a message built from the name and this node,
                    // matching how GetDefaultValue reports names it does not handle.
                    throw new WebPanelDesignerException(MsgRes.IsNotAValidPropertyName(propertyName, this));
            }
		}

		#endregion
	}
}
