/*
 * Supplies default values and designer visibility for properties of the root node of a web panel
 * form, as one piece of the partial class WebFormNode. GetDefaultValue answers a fixed set of
 * property names, reading most values from the WebPanelDesignerSettings of the owning
 * FormDesignerPart, one from the web panel's rule signatures and one from the property bag passed
 * in. IsVisibleProperty decides which of a second set of properties the designer shows, using the
 * node's current WebFormGenerator, WizardMainPanel and ActivityLogValue. Both methods throw a
 * WebPanelDesignerException with a localized message for any name they do not handle, so a
 * property added to the node needs a case in each method that will be asked about it.
 */
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Sources.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Descriptors;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Commands;
using Artech.Genexus.Common.Descriptors.Model;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;

using CommonResources = Artech.Common.Properties.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Sources.Statements.Commands;
using Artech.Common.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.TableLayout.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.MultipleFilters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controllers.FormController;
using Artech.Core.UI.Controls.Owner;
using Artech.GXplorer.Common;
using System.Runtime;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes on the class are NodeDefinition plus a long list of ControlDef, MethodDef and
	// VariableDef entries, each pairing a key with a type or visibility value and a name string.
	// Some name strings contain "{InternalName}" and some are quoted, such as "'U_StartPage'".
	// None of these attributes is read by the two methods below, so their order has no effect on
	// them.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Value, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Depends, "'U_StartPage'")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Depends, "'U_RefreshPage'")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Depends, "'U_OpenPage'")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Value, "Start")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Value, "Refresh")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Subroutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Depends, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Value, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Value, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "Message")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "TrnContext")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "Window")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "TrnContextAtt")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "HttpRequest")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "K2BFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Value, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Every handled name sets value and returns true; the method never returns false. An
		// unknown name throws instead, so a caller cannot use the return value to probe whether a
		// default exists. For example, "ActivityLogDefaultItems" always yields
		// ActivityLogDefaultItems.None, while "LayoutObject" yields whatever the current designer
		// settings hold at the time of the call.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Matching is an exact, case-sensitive string comparison, so a name must match a case
			// label character for character or it falls through to the exception at the end.
			switch (propertyName)
			{
			case "WebFormGenerator":
			{
				// The boolean from GetLayoutGenerator picks between only two of the generator
				// values. If it returns true, the default is Responsive; if it returns false, the
				// default is Page.
				bool num = GetLayoutGenerator();
				value = num ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Page;
				return true;
			}
			case "LayoutObject":
			{
				// The direct cast requires Part to be a FormDesignerPart, and it throws
				// InvalidCastException otherwise. The default is the EnableLayout flag from the
				// part's web panel designer settings, read on each call rather than cached.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().EnableLayout;
				return true;
			}
			case "ResponsiveLayoutObject":
			{
				// This reads EnableResponsiveLayout from the same settings object used for
				// LayoutObject. The two flags are read independently, so both can be true at once.
				// Visibility in IsVisibleProperty, not this default, decides which one the
				// designer shows.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().EnableResponsiveLayout;
				return true;
			}
			case "IncludeInMenu":
			{
				// The as cast gives null when the part's object is not a WebPanel. The next line
				// dereferences it without a check, so this case expects the object to be a web
				// panel.
				WebPanel part = Part.KBObject as WebPanel;
				// The conditions are evaluated left to right with short-circuiting, so Signatures
				// is only read when RulesPart exists, and Count is only read when Signatures
				// exists. The default is true when there are no signatures at all. With one
				// signature, Count is 1 and the default becomes false, so a panel that takes
				// parameters is left out of the menu by default.
				value = part.RulesPart == null || part.RulesPart.Signatures == null || part.RulesPart.Signatures.Count == 0;
				return true;
			}
			case "TransactionName":
				// Unlike the other cases, this one reads from the property bag passed in rather
				// than from Part. The transaction name therefore defaults to the EntityName value
				// that is already in that same bag.
				value = properties.GetPropertyValue<string>("EntityName");
				return true;
			case "ActivityLogValue":
				// This reads EnableActivityLog from the designer settings. ActivityLogValue in
				// IsVisibleProperty controls whether ActivityLogDefaultItems and ActivityLogItems
				// are shown, so this setting also determines their initial visibility.
				value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().EnableActivityLog;
				return true;
			case "ActivityLogDefaultItems":
				// This is a fixed default of None, independent of the settings and of
				// ActivityLogValue.
				value = ActivityLogDefaultItems.None;
				return true;
			}
			// This is reached only when no case matched. The resource string is formatted with the
			// property name as argument 0 and Part.QualifiedName as argument 1, so the message
			// identifies both the property and the object it was asked for.
			throw new WebPanelDesignerException(string.Format(ResourceHelper.GetResourceManager(PartType).GetString("StatementPreprocessor_UnsupportedDesignerProperty"), propertyName, Part.QualifiedName));
		}
		// The method has its own list of names, separate from GetDefaultValue; a name handled in
		// one method is not automatically handled in the other. Any other name throws the same
		// localized exception, so every property that the designer asks about must appear here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
			case "LayoutObject":
				// The generator is read from Part.RootNode, cast with as, rather than from this
				// instance. LayoutObject and ResponsiveLayoutObject use opposite tests, so for any
				// generator value exactly one of them is visible. For example, with Page,
				// LayoutObject is shown and ResponsiveLayoutObject is hidden; with Responsive, the
				// reverse holds.
				return (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
			case "ResponsiveLayoutObject":
				return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			case "WizardMainPanel":
				// The property is visible only while WizardMainPanel is null, so it disappears
				// from the designer once a value has been assigned.
				return WizardMainPanel == null;
			case "ActivityLogValue":
				// The activity log switch is always shown. The two properties below are shown
				// only when this switch is on, so they depend on it.
				return true;
			case "ActivityLogDefaultItems":
				// This is hidden whenever ActivityLogValue is false, which matches the dependency
				// described for the activity log switch.
				return ActivityLogValue;
			case "ActivityLogItems":
				// This follows the same rule as ActivityLogDefaultItems, so both items properties
				// appear and disappear together when ActivityLogValue changes.
				return ActivityLogValue;
			}
			// This is the same exception and message format as in GetDefaultValue, with the
			// property name as argument 0 and Part.QualifiedName as argument 1.
			throw new WebPanelDesignerException(string.Format(ResourceHelper.GetResourceManager(PartType).GetString("StatementPreprocessor_UnsupportedDesignerProperty"), propertyName, Part.QualifiedName));
		}
	}
}
