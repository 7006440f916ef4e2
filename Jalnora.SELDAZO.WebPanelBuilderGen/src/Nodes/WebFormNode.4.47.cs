/*
 * Builds source-text fragments for a web form node. The attributes on the class declare keyed
 * variables, controls and methods, and the methods reach the names of these through the node's
 * string indexer when they write text. Conditional confirmation runs through three pieces:
 * InitializeConditionalConfirm sets the confirmation flag to False, the ConfirmYes generator picks
 * the pending action by its stored subroutine id, and the ConfirmNo generator clears that id and
 * hides the confirmation table. A separate method gathers refresh-time initialization text from
 * the Action and Actions nodes below the form. Three static generators return fixed comment lines
 * as default bodies for the page events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Html;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Web;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.LayoutEngine;
using Jalnora.SELDAZO.LayoutEngine.CSS;
using Jalnora.SELDAZO.LayoutEngine.DelegateHandlers;
using Jalnora.SELDAZO.LayoutEngine.DelegateHandlers.CSS;
using Jalnora.SELDAZO.LayoutEngine.DelegateHandlers.HTML;
using Jalnora.SELDAZO.LayoutEngine.Mappings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator;
using Jalnora.SELDAZO.ObjectDesigner.CodeParser;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Design;
using Jalnora.Udm.Framework.LanguageTypes;
using System.Windows;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Control = Jalnora.SELDAZO.ObjectDesigner.Generator.Control;
using Jalnora.SELDAZO.LayoutEngine.Mappings.Web;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Templates;
using Jalnora.Common.Services;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resources;
using LanviRa.Packages.Editors.UI;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Panels.Tables;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs the key used with the node indexer, for example
	// this["ConfirmationSubId"], with a visibility kind and a name pattern; several patterns carry
	// an {InternalName} placeholder, so those names vary per node.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.SELDAZOSystem, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.SystemAndEvents, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.SystemAndEvents, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.SystemAndEvents, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.SELDAZOSystem, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.SystemAndEvents, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.SELDAZOSystem, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.SystemAndEvents, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.SELDAZOSystem, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.SELDAZOSystem, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.SELDAZOSystem, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.SELDAZOSystem, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.SELDAZOSystem, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.SELDAZOSystem, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.SELDAZOSystem, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "TableConditionalConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.SELDAZOSystem, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.SELDAZOSystem, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.SELDAZOSystem, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.SELDAZOSystem, "ColumnTitle", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.SELDAZOSystem, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.SELDAZOSystem, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.SELDAZOSystem, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.SELDAZOSystem, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.SELDAZOSystem, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.SELDAZOSystem, "PopOverControls", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.SELDAZOSystem, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.SELDAZOSystem, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.SELDAZOSystem, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.SELDAZOSystem, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.SELDAZOSystem, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.SELDAZOSystem, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.SystemAndEvents, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.SystemAndEvents, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.SELDAZOSystem, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.SELDAZOSystem, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.SELDAZOSystem, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.SELDAZOSystem, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.SystemAndEvents, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.SELDAZOSystem, "HttpRequest", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.SELDAZOSystem, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Sub, MethodVisibilityType_Enum.SELDAZOSystem, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Sub, MethodVisibilityType_Enum.Sub, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Sub, MethodVisibilityType_Enum.SELDAZOSystem, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Sub, MethodVisibilityType_Enum.SELDAZOSystem, "Refresh", false)]
	[ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			// Nodes matched by the Action path are all emitted before those matched by the Actions
			// path, so their text appears in that order in the builder.
			foreach (BaseDesignerNode item in SelectElements(".//Action") as IEnumerable<BaseDesignerNode>)
			{
				// Each matched node must implement IInitialize, since the explicit cast throws
				// otherwise; the empty first argument and the two nulls are passed unchanged for
				// the Refresh event type.
				sb.Append(((IInitialize)item).Initialize("", Event_Type.Refresh, null, null));
			}
			// Covers the Actions path with the same Refresh initialization as the loop above,
			// appending to the same builder.
			foreach (BaseDesignerNode item2 in SelectElements(".//Actions") as IEnumerable<BaseDesignerNode>)
			{
				sb.Append(((IInitialize)item2).Initialize("", Event_Type.Refresh, null, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			// When the form has no conditional confirmation, nothing is appended and the builder
			// is left as it was.
			if (HasConditionalConfirm())
			{
				// Each fragment starts with a line break, so it can follow whatever text the
				// caller has already appended; the &-prefixed name is the generated name of the
				// ConfirmationRequired variable.
				sb.AppendFormat("\r\n&{0} = False", this["ConfirmationRequired"]);
				// The visibility line is written only when WebFormGenerator is not the enum's
				// default (zero) value.
				if (WebFormGenerator != default(WebFormGenerators_Enum))
				{
					sb.AppendFormat("\r\n&{0}.Visible = False", this["ConfirmationSubId"]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The confirmation table is hidden first, so it is closed whichever case below
			// matches.
			stringBuilder.AppendFormat("{0}.Visible = False", this["TableConditionalConfirm"]);
			stringBuilder.Append("\r\nDo Case");
			// Set once at least one conditional-confirm action is found; it alone decides whether
			// any text is returned.
			bool flag = false;
			// The foreach casts each selected element to ActionNode, so a match of any other type
			// throws InvalidCastException.
			foreach (ActionNode item in SelectElements(".//Action[@Confirm = \"Conditional\"]") as IEnumerable<BaseDesignerNode>)
			{
				// One Case branch per action, keyed on the action's UserSub value; for a UserSub
				// of Delete the branch reads Case &<ConfirmationSubId name> = !"Delete" followed
				// by the Do line below.
				stringBuilder.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", this["ConfirmationSubId"], item["UserSub"]);
				// An action inside a grid calls its SetRowPosition subroutine instead of calling
				// its UserSub directly.
				if (item.IsInGrid)
				{
					stringBuilder.AppendFormat("\r\n\t\tDo {0}", item["SetRowPosition"]);
				}
				else
				{
					stringBuilder.AppendFormat("\r\n\t\tDo {0}", item["UserSub"]);
				}
				flag = true;
			}
			// The closing EndCase is appended even when no Case was written, but that text is then
			// thrown away by the null return below.
			stringBuilder.Append("\r\nEndCase");
			if (flag)
			{
				return stringBuilder.ToString();
			}
			// Null rather than an empty string is returned when no action has conditional
			// confirmation, even though the builder already holds the Visible line and an empty Do
			// Case block.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// Unlike the ConfirmYes generator, this one relies on HasConditionalConfirm rather
			// than on scanning the actions itself.
			if (HasConditionalConfirm())
			{
				// Sets the ConfirmationSubId variable to an empty string so no action stays
				// pending, then hides the confirmation table; with names X and T the text is &X =
				// "" on one line and T.Visible = False on the next.
				return "&{0} = \"\"\r\n{1}.Visible = False".FormatWithInvariantCulture(this["ConfirmationSubId"], this["TableConditionalConfirm"]);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			// The implementer key RefreshPage matches the MethodDef on the class for the
			// 'U_RefreshPage' event; the returned single comment line becomes that event's default
			// body.
			return "// This Method Will Be Invoked on Page PostBack";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			// Linked through the StartPage key to the 'U_StartPage' event declared on the class,
			// this method returns one fixed comment line and reads no node state.
			return "// This Method Will Be Invoked every Page Load";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			// The OpenPage key links this text to the 'U_OpenPage' event; being static, it returns
			// the same comment line for every form.
			return "// This Method Will Be Invoked on Page Load only once";
		}
	}
}
