/*
 * Declares the web form root node of the panel designer, with the variables, events, procedures
 * and controls it contributes. It also answers two property-grid questions for the node: what
 * default a property takes, and whether the property is shown. Defaults come from the node's own
 * rule state, from the designed knowledge base object reached by casting Root to FormDesignerPart,
 * or from the WebPanelDesignerSettings held there. Visibility ties properties together: the root
 * node's generator choice decides which layout property appears, and the activity log value
 * decides whether its item lists appear. Both methods throw WebPanelDesignerException for any
 * property name they have no case for, so a property routed to either one needs a case there.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Exports.DefinitionSupport;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.OldDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Form

	// Each VariableDef, MethodDef and ControlDef entry declares one member by key, with a
	// visibility level and, as the third argument, the name it goes by. The names ending in
	// {InternalName} carry that placeholder, and the two ActivityLog variable entries give only
	// the key. NodeDefinition registers the node as WebForm with its icon and takes the caption
	// from the Title property.
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Disabled, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Disabled, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Disabled, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Disabled, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Disabled, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Disabled, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Disabled, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Disabled, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Disabled, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Disabled, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Disabled, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Disabled, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Disabled, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Disabled, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Disabled, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Disabled, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Disabled, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Disabled, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Disabled, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Disabled, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Disabled, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Disabled, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Disabled, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Disabled, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Disabled, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Disabled, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Disabled, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Disabled, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "I_ButtonConfirmNo", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "TableConditionalConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.HandcraftedLevel1, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.HandcraftedLevel1, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.HandcraftedLevel1, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.HandcraftedLevel1, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Disabled, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Disabled, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Disabled, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Disabled, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Disabled, "TrnContextAtt", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Writes the default for a handled property into value and returns true for every name it
		// handles. An unhandled name throws instead of returning false, so a caller never gets
		// false back from this method.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The generator defaults to Win whenever RulesExists is true and to Web otherwise.
				// IsVisibleProperty then reads the root node's generator to show exactly one of
				// LayoutObject and ResponsiveLayoutObject.
				case "WebFormGenerator":
					bool loadWinForm = RulesExists;

					value = loadWinForm ? WebFormGenerators_Enum.Win
						: WebFormGenerators_Enum.Web;
					return true;
				case "TransactionName":
					// The transaction default is copied from the EntityName value in the same
					// property bag, not computed on its own.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "ActivityLogValue":
					// Unlike the other defaults, the activity log value is read from the designed
					// knowledge base object itself rather than from the designer settings.
					value = LanviRa.Utils.Properties.Object.ActivityLogValue.GetValue(((FormDesignerPart)Root).RootKBObject);
					return true;
				case "ActivityLogDefaultItems":
					// The default item selection is empty, and the item properties stay hidden
					// anyway until ActivityLogValue has a value.
					value = ActivityLogDefaultItems.None;
					return true;
				case "ResponsiveLayoutObject":
					// Both layout defaults read the same WebPanelDesignerSettings. Each case uses
					// its own local name because all case sections of a switch share one scope in
					// C#.
					var webPanelProperties = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
					value = ResponsiveLayoutObject.GetValue(webPanelProperties);
					return true;
				case "LayoutObject":
					var webPanelSettings = ((FormDesignerPart)Root).GetSettingsProperties<WebPanelDesignerSettings>();
					value = LayoutObject.GetValue(webPanelSettings);
					return true;
				case "IncludeInMenu":
					var webPanel = ((FormDesignerPart)Root).RootKBObject as WebPanel;
					// The || chain short-circuits, so Signatures is read only when Rules is
					// non-null, and Count() runs only when Signatures is non-null. The result is
					// true when there are no rules, no signature collection, or an empty one; a
					// panel whose rules hold one signature defaults to false.
					bool incluedInMenu = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count() == 0;
					value = incluedInMenu;
					return true;
			}
			// Reached only for a name with no case above; the message names both the property and
			// this node type.
			throw new WebPanelDesignerException(String.Format(Messages.ErrorNodePropertyNotFound, propertyName, this.GetType().Name));
		}

		// Decides whether a property of this node is shown in the property grid. As in
		// GetDefaultValue, a name without a case throws rather than falling back to visible or
		// hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "LayoutObject":
					// The generator is read from the root node, not from this instance, so the two
					// layout properties are mutually exclusive: with Web only LayoutObject shows,
					// and with Win only ResponsiveLayoutObject shows.
					return (Root.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Win;
				case "ResponsiveLayoutObject":
					return (Root.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Win;
				case "WizardMainPanel":
					// Shown only once a wizard main panel has been set, so an unset value never
					// appears as an empty entry.
					return WizardMainPanel != null;
				case "ActivityLogValue":
					// The log value is shown wherever the model shows the activity log settings, so an
					// activity log can be set up from an empty default.
					return LanviRa.Utils.PropertiesDefinition.ActivityLogProperty.Instance.IsVisible(propertyBag);
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Both item properties depend on the log value alone, so clearing
					// ActivityLogValue hides them again, whatever they hold.
					return ActivityLogValue.HasValue();
				default:
					// Any name not listed here ends in this exception, including properties that
					// GetDefaultValue does handle, such as TransactionName and IncludeInMenu.
					throw new WebPanelDesignerException(String.Format(Messages.ErrorNodePropertyNotFound, propertyName, this.GetType().Name));
			}
		}
	}
	#endregion

}
