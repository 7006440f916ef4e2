/*
 * Supplies default values and editor visibility for the properties of the WebForm root node of a
 * web panel designer. The attributes on the class declare the generator controls, variables and
 * methods that the node contributes. GetDefaultValue matches a property name against a fixed set
 * of names and gets each default from a different source: the default knowledge base, the designer
 * part's settings, the same property bag, or the edited object. IsVisibleProperty decides per name
 * whether the editor shows a property, and for the two layout properties it asks the root node
 * which web form generator is in effect. Both methods accept only the names they test for and
 * throw a WebPanelDesignerException for any other name, so a new property needs a branch in each
 * method that handles it.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;

	using Jalnora.Architecture.Common.Collections;
	using Jalnora.Architecture.Common.Events;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Services;
	using Jalnora.Architecture.UI.Framework.Helpers;
	using Jalnora.Architecture.UI.Framework.Services;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Errors;
	using Jalnora.Common.Properties;
	using Jalnora.Core.UI.Properties;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.CodeSigned;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Objects.GAM;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.Common.Helpers.SerializedDataTypes;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Packages.Editors.UI.Native;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

	using LanviRa.Utils;

	using LanviRa.Resources;

	// The node is registered under the name WebForm with a resource icon, its internal name hidden
	// and its caption taken from the Title property; each ControlDef, VariableDef and MethodDef
	// below pairs a key with the name it is given, such as the key ButtonConfirmYes with
	// I_ButtonConfirmYes or the key StepCompleted with WizardStepCompleted.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = ("Title"))]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "PopOver_UC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generator, ControlVisibilityType_Enum.Generator, "PopOver_WC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.GeneratorOnly, "Window", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GeneratorOnly, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.GeneratorOnly, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GeneratorOnly, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GeneratorOnly, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.GeneratorAndUser, "GridState", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GeneratorOnly, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GeneratorOnly, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GeneratorOnly, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GeneratorOnly, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GeneratorOnly, "GridStateFilterValue", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GeneratorOnly, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratorOnly, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GeneratorAndUser, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GeneratorAndUser, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.GeneratorAndUser, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.GeneratorAndUser, "ActivityListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GeneratorAndUser, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GeneratorOnly, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratorOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GeneratorAndUser, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.GeneratorAndUser, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratorOnly, "PopOverSelectedUrl", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GeneratorOnly, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GeneratorOnly, "GridColumns", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GeneratorOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GeneratorOnly, "ColumnTitle", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GeneratorOnly, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GeneratorOnly, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GeneratorOnly, "FoundColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GeneratorOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratorOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GeneratorOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GeneratorOnly, "ConfirmationRequired", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratorOnly, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratorOnly, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GeneratorOnly, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GeneratorOnly, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GeneratorOnly, "WizardMainSDT", true)]
	[MethodDef("StartPage", MethodType_Enum.UserAndGenerator, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserAndGenerator, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserAndGenerator, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Generator, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Generator, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Generator, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserAndGenerator, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Generator, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generator, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Generator, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Generator, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{

		// Sets value and returns true for every name it recognises; no branch returns false, so an
		// unknown name ends in the exception at the bottom rather than a false result.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The default generator depends on what the knowledge base holds rather than on
			// anything in this node's own properties.
			if(propertyName == "WebFormGenerator")
			{
				// The lookup result is cast to WebPanel before the null test, so the test only
				// tells whether an object with that complete name was found among WorkWith
				// objects.
				bool isSD = ((WebPanel)KBObject.FromCompleteName(KnowledgeBase.DefaultKnowledgeBase, "Genexus_Gam_GxWebSD", eObjectsBase.eObjectsBase_WorkWith)) != null;
				// With the object present the default is Compact, otherwise Classic;
				// IsVisibleProperty later uses this choice to decide which of the two layout
				// properties to show.
				value = isSD ? WebFormGenerators_Enum.Compact : WebFormGenerators_Enum.Classic;
				return true;
			}

			// Part must be a FormDesignerPart for the cast to succeed; the default is copied from
			// the WebPanelDesignerSettings read from that part.
			if(propertyName == "ResponsiveLayoutObject")
			{
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
				return true;
			}

			// Mirrors the ResponsiveLayoutObject branch above, reading the non-responsive layout
			// setting from the same settings object.
			if(propertyName == "LayoutObject")
			{
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
				return true;
			}

			// The default comes from another property in the same bag, so a bag whose EntityName
			// is Customer yields Customer as the TransactionName.
			if(propertyName == "TransactionName")
			{
				value = properties.GetPropertyValue<string>("EntityName");
				return true;
			}

			// The default depends on whether the web panel declares parameters in its rules.
			if(propertyName == "IncludeInMenu")
			{
				// Object is expected to be a WebPanel; the following line dereferences webPanel
				// without a null check.
				WebPanel webPanel = this.Object as WebPanel;

				// Each test guards the next, so Signatures is read only when Rules exists and
				// Count only when Signatures exists; the result is true when there are no rules,
				// no signature list or an empty one, and false as soon as one signature is
				// present.
				value = ((webPanel.Rules == null) || (webPanel.Rules.Signatures == null) || (webPanel.Rules.Signatures.Count == 0));
				return true;
			}

			if(propertyName == "ActivityLogDefaultItems")
			{
				// The default item set is fixed at Nothing regardless of the object being edited.
				value = ActivityLogDefaultItems.Nothing;
				return true;
			}

			if(propertyName == "ActivityLogValue")
			{
				// The value is computed from the edited object each time it is requested rather
				// than stored on the node.
				value = ActivityLogValue.GetValue(Object);
				return true;
			}

			// Any name not matched above ends here, with the message built from the property name
			// and this node's fully qualified name.
			throw new WebPanelDesignerException(StringUtil.Format(Messages.ERR_PROPERTY_NOT_SUPPORTED_FORMAT, propertyName, FullyQualifiedName));
		}

		// Returns a decision for each recognised property name; like GetDefaultValue it throws for
		// names it does not handle.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// LayoutObject and ResponsiveLayoutObject are shown in turn and never together: with
			// the Compact generator only ResponsiveLayoutObject is visible, and with Classic only
			// LayoutObject.
			if(propertyName == "LayoutObject")
				return (Part.RootNode as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Compact;

			// The generator is read from the part's root node, reached through an as cast, rather
			// than from this instance directly.
			if(propertyName == "ResponsiveLayoutObject")
				return (Part.RootNode as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Compact;

			// The property stays visible only while no wizard main panel is set; once
			// WizardMainPanel holds a value it is hidden.
			if(propertyName == "WizardMainPanel")
				return WizardMainPanel == null;

			// Visibility follows the enabled state that the property bag reports for this same
			// property.
			if(propertyName == "ActivityLogValue")
				return propertyBag.IsPropertyEnabled(propertyName);

			// The item list is shown only while ActivityLogValue is true.
			if(propertyName == "ActivityLogItems")
				return ActivityLogValue;

			// Uses the same condition as ActivityLogItems, so both activity log item properties
			// appear and disappear together.
			if(propertyName == "ActivityLogDefaultItems")
				return ActivityLogValue;

			// Same failure path as in GetDefaultValue, with the same message format.
			throw new WebPanelDesignerException(StringUtil.Format(Messages.ERR_PROPERTY_NOT_SUPPORTED_FORMAT, propertyName, FullyQualifiedName));
		}
	}
}
