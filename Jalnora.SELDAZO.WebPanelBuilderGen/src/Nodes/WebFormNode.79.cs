/*
 * Supplies default values and visibility rules for the designer properties of a web form root
 * node, and carries the attributes that attach variables, methods and controls to it.
 * GetDefaultValue picks each default by property name, drawing on the web panel designer settings,
 * the edited KB object, the supplied property bag or a fixed enum value. IsVisibleProperty decides
 * which properties the designer shows; the two layout properties depend on the generator chosen on
 * the designer's form node, which GetDefaultValue itself derives from the settings. Both methods
 * throw WebPanelDesignerException for any name they do not list, so a property that needs a
 * default or a visibility rule must be added to the matching switch.
 */
using System;
using System.Linq;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Dom;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Services;
using Jalnora.SELDAZO.Common.Helpers.StateInfo;
using Jalnora.SELDAZO.Common.UI.DesignSurface.CssEditor;
using Jalnora.SELDAZO.Common.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Node;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generation;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataSelectors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataViews.Private;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.ViewModels.Forms.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.ViewModels.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.Visitors.Behaviors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Visitors.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Visitors.Rules;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataViews;
using System.Data;
using Jalnora.Common.Controls;
using Jalnora.Common.Helpers;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common.Controls.DesignSurface;
using Jalnora.SELDAZO.Common.Controls.DesignSurface.Html;
using Jalnora.SELDAZO.Common.Controls.DesignSurface.Html.Services;
using Jalnora.SELDAZO.Genexus.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Tree;
using Jalnora.SELDAZO.ObjectDesigner.Framework.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UI.VariableBrowser;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.DesignSurface.HTML;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.DesignSurface;
using Jalnora.SELDAZO.ObjectDesigner.UI.DesignSurface.Wrapper;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.RuleVisitorBehavior;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Organization;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Framework.UI;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.TypeConversion;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Common.Services.Editor;
using Jalnora.Common.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeModel;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Outputs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebApplications;
using Jalnora.Genexus.Common.Tree;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Framework.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Framework.UI.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.SELDAZO.ObjectDesigner.UI.Navigator;
using Jalnora.SELDAZO.UML.Core.StereoTypes;
using Jalnora.SELDAZO.UML.Notation;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.DataSelectors;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes from here down to the class declaration register, by name, the variables,
	// methods and controls tied to this node, with visibility flags and target names; some target
	// names embed an {InternalName} token.
	[NodeDefinition("WebForm", false, typeof(Icons), "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContextAtt")]
	[VariableDef("GridStateKey", "GridStateKey", true)]
	[VariableDef("TrnContext")]
	[VariableDef("Window")]
	[VariableDef("Message")]
	[VariableDef("GridState", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.STATIC_VARIABLE, "WizardData", true)]
	[VariableDef("StepCompleted", "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.STATIC_VARIABLE, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.STATIC_VARIABLE, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "InCollection", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NON_STATIC_VARIABLE, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", "AttributeName", true)]
	[VariableDef("ColumnTitle", "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.PUBLIC_METHOD,
		MethodVisibilityType_Enum.PROTECTED_METHOD)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE_METHOD, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.PUBLIC_METHOD,
		MethodVisibilityType_Enum.PROTECTED_METHOD)]
	[VariableDef("MultipleFilterItem", "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.STATIC_VARIABLE, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.STATIC_VARIABLE, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.STATIC_VARIABLE, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", ControlType_Enum.SIMPLE_CONTROL, ControlVisibilityType_Enum.PUBLIC_CONTROL, "PopOver_WC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.PUBLIC_METHOD, MethodVisibilityType_Enum.PROTECTED_METHOD, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.PUBLIC_METHOD, MethodVisibilityType_Enum.PROTECTED_METHOD, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.PUBLIC_METHOD, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE_METHOD, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.PUBLIC_METHOD, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.PUBLIC_METHOD, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE_METHOD, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.SUB, MethodVisibilityType_Enum.PRIVATE_METHOD, "'U_RefreshPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode
		, IVariablesGenerator
		, IMethodsGenerator
		, IWebFormGenerator
		, IRulesGenerator
		, IGetCommands
		, INodeGetDefaultValue
		, IAbstractWebFormGenerator
		, ISelectWebFormGenerator
		, INodeIsVisibleProperty
		, ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, IPopOverGenerator
		, IForm
	{
		#region Implemented interface: INodeGetDefaultValue

		// Every listed case assigns value and returns true, so the method never returns false; an
		// unlisted name falls out of the switch and ends in the exception below.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// A C# string switch matches exactly and is case-sensitive, so a name that differs
			// only in casing is treated as unknown and throws.
			switch(propertyName)
			{
				case "WebFormGenerator":
					// The settings are read through a cast to WebPanelDesignerPart, while the
					// layout cases below cast to FormDesignerPart; a part that is not of the cast
					// type raises InvalidCastException.
					bool isNet = ((WebPanelDesignerPart)this.ObjectDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().IsNet;

					// A settings flag of IsNet = true yields NET and false yields JAVA;
					// IsVisibleProperty later reads this generator to choose which layout property
					// to show.
					value = isNet
											? WebFormGenerators_Enum.NET
											: WebFormGenerators_Enum.JAVA;
					return true;

				case "TransactionName":
					// The default comes from the EntityName entry of the property bag passed in,
					// not from the node's own state, so it follows whatever entity the caller's
					// bag holds.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "LayoutObject":
					// Used when the generator is not NET, the case where IsVisibleProperty shows
					// LayoutObject.
					value = ((FormDesignerPart)this.ObjectDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().StructureLayout;
					return true;

				case "ResponsiveLayoutObject":
					// Used when the generator is NET, the only case where IsVisibleProperty shows
					// ResponsiveLayoutObject; the two layout defaults are read from different
					// settings members.
					value = ((FormDesignerPart)this.ObjectDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().Framework;
					return true;

				case "ActivityLogValue":
					// The default is computed by ActivityLogValue.GetValue from the edited KB
					// object viewed as a property bag.
					value = ActivityLogValue.GetValue((IPropertyBag)this.ObjectDesignerPart.KBObject);
					return true;

				case "IncludeInMenu":
                    var webPanel = this.ObjectDesignerPart.KBObject as WebPanel;
					// The short-circuit order checks Rules, then Signatures, before calling
					// Count(), so a missing collection gives true instead of throwing; for
					// example, a panel whose rules hold one signature gets false, and one with
					// none gets true.
					value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count() == 0;

					return true;

				case "ActivityLogDefaultItems":
					// A fixed default that does not depend on settings or on the KB object.
					value = ActivityLogDefaultItems.ActionWithCustomProperties;
					return true;
			}

			// Reached for any property name not handled above; the message is formatted with that
			// name and the node's caption.
			throw new WebPanelDesignerException(string.Format(WebPanelBuilderGenResources.DesignerPropertyDoesNotHaveDefaultValue, propertyName, this.GetCaption()));
		}

		#endregion

		#region Implemented interface: INodeIsVisibleProperty

		// Each case returns a value computed from the current state, so visibility can change as
		// the generator or the activity log value changes; unknown names throw instead of
		// defaulting to visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "LayoutObject":
					// The generator is read from the designer's form node rather than from this
					// node directly; with NET this returns false, and with JAVA it returns true.
					return (WebFormGenerators_Enum) ((WebFormNode) this.ObjectDesigner.FormNode).WebFormGenerator != WebFormGenerators_Enum.NET;
				case "ResponsiveLayoutObject":
					// The exact inverse of the LayoutObject test, so for any generator value
					// exactly one of the two layout properties is visible.
					return (WebFormGenerators_Enum) ((WebFormNode) this.ObjectDesigner.FormNode).WebFormGenerator == WebFormGenerators_Enum.NET;
				case "WizardMainPanel":
					// Visible only when a wizard main panel is set; a null value hides the
					// property.
					return WizardMainPanel != null;
				case "ActivityLogValue":
					// Visible only while the current ActivityLogValue equals
					// ActivityLogValue.Custom.
					return ActivityLogValue == ActivityLogValue.Custom;
				case "ActivityLogDefaultItems":
				// Both properties share one rule and are shown or hidden together according to
				// ShouldIncludeLogProperties.
				case "ActivityLogItems":
					return ActivityLogValue.ShouldIncludeLogProperties;
			}

			// Reached for any property name not handled above, mirroring the fallback in
			// GetDefaultValue with its own resource message.
			throw new WebPanelDesignerException(string.Format(WebPanelBuilderGenResources.CannotFindTheDesignerProperty, propertyName, this.GetCaption()));
		}
		#endregion
	}
}
