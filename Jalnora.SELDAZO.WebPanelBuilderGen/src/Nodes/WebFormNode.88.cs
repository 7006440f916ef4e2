/*
 * Supplies default values and visibility rules for the web form node's designer properties, and
 * declares through class attributes the methods, controls and variables the generator may emit for
 * the form. GetDefaultValue and IsVisibleProperty each switch on a property name and throw a
 * WebPanelDesignerException for any name they do not handle, so every property routed to them must
 * have a case here. Defaults are read from the designer settings on the root part, from the
 * sibling EntityName property, from the web panel's rules, or from the activity log and layout
 * helpers. Visibility for the two layout properties depends on the WebFormGenerator value of the
 * root node.
 */
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Wbp;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.HTMLModeController;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.HTMLModeController.Controls.Controller;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.SmartRowSaving;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source;
using SELDAZO.Packages.Editors.Shared;
using Jalnora.GXplorer.Common.Helpers.AppDesignerClient;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common.Helpers.AppDesignerClient;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes below register the generator-level members of this node: MethodDef entries
	// name procedures and events with the identifier emitted in source, either quoted such as
	// 'U_StartPage' or as a control event such as PopOver_UC.ActivateComponent. ControlDef entries
	// name form-only controls, and VariableDef entries name variables, some with an {InternalName}
	// placeholder in the emitted name. ActivityLogProperty and ActivityLogProperties are declared
	// with a name only, so their other settings come from the attribute's own defaults.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciablePublicSettable, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciablePublicSettable, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciablePublicSettable, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciableAndLocatedInSourceTables, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciableAndLocatedInSourceTables, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciablePublicSettable, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciableAndLocatedInSourceTables, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NoReferenciable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.ReferenciableAndLocatedInSourceTables, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NoReferenciable, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.NoReferenciable, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "LineSeparatorUserControl", true)]
	[VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "Message", false)]
	[VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "TrnContext", false)]
	[VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "Window", false)]
	[VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "GridState", true)]
	[VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "InCollection", true)]
	[VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "GridStateKey", true)]
	[VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "HttpRequest", false)]
	[VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "LineSeparatorControlsListItem", true)]
	[VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "ActivityList", true)]
	[VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralStateListViewIDVariable, "ControlsList", true)]
	[VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "CurrentColumn", true)]
	[VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "AttributeName", true)]
	[VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "FoundColumn", true)]
	[VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "GridColumn", true)]
	[VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "WizardMainSDT", true)]
	[VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "WizardData", true)]
	[VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "WizardItemIndex", true)]
	[VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.GeneralCurrentForm, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.FormOnlyControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.GeneralCurrentForm, "TableConditionalConfirm", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Returns true for every name it handles and throws for any other name, so in the code
		// shown it never returns false. The computed default is placed in value; callers should
		// treat an exception as a sign that a property was routed here without a matching case.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Both layout defaults come from the designer-wide WebPanelDesignerSettings of the
				// root part rather than from this node's own property bag, which requires Root to
				// be a FormDesignerPart for the cast to succeed.
				case "LayoutObject":
					value = ((FormDesignerPart)this.Root).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)this.Root).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;
				// The default transaction name mirrors the EntityName property from the same
				// property bag, so it follows whatever entity the node is bound to when no
				// explicit value has been set.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				// Assumes the KB object is a WebPanel. The default is true only when the panel has
				// no rules, no signatures collection, or an empty one, so a panel that takes
				// parameters is left out of the menu by default. For example, a panel with two
				// parm signatures yields Count() of 2 and a default of false. The checks are
				// ordered so that the null tests short-circuit before Count() enumerates the
				// collection.
				case "IncludeInMenu":
					WebPanel webPanel = this.Root.KBObject as WebPanel;
					value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count() == 0;
					return true;
				// The default activity log value is worked out by the helper from the KB object,
				// not from settings stored on this node.
				case "ActivityLogValue":
					value = ActivityLogHelper.GetDefaultActivityLogValue(this.Root.KBObject);
					return true;
				// The generator default follows the model: Abstract when the abstract layout is
				// enabled for Root.Model, otherwise HTML. This choice in turn drives which of the
				// two layout properties IsVisibleProperty shows.
				case "WebFormGenerator":
					bool isAbstractLayout = WebPanelDesignerHelper.IsAbstractLayoutEnabled(this.Root.Model);
					value = isAbstractLayout ? WebFormGenerators_Enum.Abstract : WebFormGenerators_Enum.HTML;
					return true;
				// The activity log item default is always None, whatever the activity log value
				// is.
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.None;
					return true;
			}
			// Reached only when no case matched; the message is formatted with the property name
			// and this node's Name so the unhandled property can be traced back to the node that
			// asked for it.
			throw new WebPanelDesignerException(string.Format(Messages.UnknownDefaultValueProperty, propertyName, this.Name));
		}
		// Uses the same contract as GetDefaultValue: each handled name returns a visibility flag,
		// and any other name throws, so a new property that is routed here needs a case added.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// LayoutObject and ResponsiveLayoutObject test the same value with opposite
				// comparisons, so exactly one of them is visible at a time. They read
				// WebFormGenerator from the root node rather than from this instance, which makes
				// the root node's setting decide for every node that shares the root.
				case "LayoutObject":
					return (this.Root.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
				case "ResponsiveLayoutObject":
					return (this.Root.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				// The wizard main panel property is shown only once a panel has been assigned;
				// while it is null the property stays hidden, so it cannot be set from the
				// property grid through this path.
				case "WizardMainPanel":
					return this.WizardMainPanel != null;
				// Visibility of the activity log value depends only on whether activity logging is
				// enabled overall, not on anything stored on this node.
				case "ActivityLogValue":
					return ActivityLogHelper.IsActivityLogEnabled();
				// Both item properties share one rule that depends on this node's
				// ActivityLogValue, so they appear only when that value counts as active. Since
				// ActivityLogValue is itself hidden when logging is disabled globally, the item
				// properties normally appear only after logging is enabled and the value is set to
				// an active state.
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					return ActivityLogHelper.IsActive(this.ActivityLogValue);
			}
			// Mirrors the fallback in GetDefaultValue, using its own message with the property
			// name and node name for a name that has no visibility rule.
			throw new WebPanelDesignerException(string.Format(Messages.UnknownVisibleProperty, propertyName, this.Name));
		}
	}
}
