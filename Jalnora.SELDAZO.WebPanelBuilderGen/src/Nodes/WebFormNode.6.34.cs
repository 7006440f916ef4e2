/*
 * Emits fragments of generated web form source for the node's conditional-confirmation feature,
 * action initialization on Refresh, and the default bodies of three user subroutines. The Code and
 * Initialize methods append to a caller-supplied StringBuilder, while the Generate methods return
 * a body string, or null when there is nothing to emit. Generated variable and control references
 * are resolved through getVariableName and getControlName with the keys declared in the class
 * attributes. The Generate methods are linked to declared MethodDef entries by matching
 * BaseDesignerNodeMethodImplementer keys.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generators;
using Jalnora.SELDAZO.ObjectDesigner.TreeViews;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.DevicesCommon.Generator.Events;
using Jalnora.SELDAZO.ObjectDesigner.RulesEditor;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Validations;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Workflow;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys passed below to getVariableName, getControlName and
	// BaseDesignerNodeMethodImplementer, such as ConfirmationSubId, TableConditionalConfirm and
	// ConfirmYes, are the first arguments of these VariableDef, ControlDef and MethodDef entries,
	// so renaming a key here means changing the matching call too.
	[NodeDefinition("WebForm",
					false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window")]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message")]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "Refresh", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Html, ControlVisibilityType_Enum.ReadWrite, "PopOver_UC", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	public class WebFormNode : BaseDesignerRootNode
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
	, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator
	, Jalnora.SELDAZO.Common.IForm
	{
		#region Form Generation

		// Appends the Refresh-event initialization text of every Action element and then every
		// Actions element found by the two paths, passing an empty string as the first Initialize
		// argument; nothing is appended when neither query matches.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			// The foreach casts each selected element to IInitialize explicitly, so an element
			// that does not implement it throws InvalidCastException; Action output is appended
			// before Actions output, which fixes their order in sb.
			foreach (IInitialize initializeNode in SelectElements(".//Action"))
			{
				sb.Append(initializeNode.Initialize(string.Empty, Event_Type.Refresh));
			}
			foreach (IInitialize initializeNode in SelectElements(".//Actions"))
			{
				sb.Append(initializeNode.Initialize(string.Empty, Event_Type.Refresh));
			}
		}

		// Emits the reset lines for conditional confirmation only when HasConditionalConfirm is
		// true; otherwise sb is left unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				// Each fragment starts with a line break so it can follow whatever sb already
				// holds; with a resolved name X the output is a new line reading &X = False.
				sb.AppendFormat("\r\n&{0} = False", getVariableName("ConfirmationRequired"));
				// default(WebFormGenerators_Enum) is the enum value 0, so the visibility line is
				// added for every generator setting other than that one.
				if (WebFormGenerator != default(WebFormGenerators_Enum))
				{
					sb.AppendFormat("\r\n&{0}.Visible = False", getVariableName("ConfirmationSubId"));
				}
			}
		}

		#endregion

		#region Event Generation

		// Builds the ConfirmYes event body: hide the confirmation table, then a Do Case that runs
		// the subroutine of whichever conditional-confirm action matches the stored
		// ConfirmationSubId. For two such actions with UserSub values A and B the body holds two
		// Case branches, one testing against A and one against B.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder confirmCode = new StringBuilder();
			// Stays true until at least one Case branch is written, so the method can tell an
			// empty Do Case from a useful one.
			bool nothingConfirmed = true;

			confirmCode.AppendFormat("{0}.Visible = False", getControlName("TableConditionalConfirm"));

			confirmCode.Append("\r\nDo Case");
			// Only Action elements whose Confirm attribute equals Conditional take part,
			// independent of the HasConditionalConfirm check the other methods use.
			foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				// The branch matches on the action's UserSub value written as a literal with a
				// leading !, so ConfirmationSubId must hold exactly that value when ConfirmYes
				// fires for the branch to run.
				confirmCode.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", getVariableName("ConfirmationSubId"), action.GetPropertyValue("UserSub"));
				// A set-row-position action still matches on its UserSub but calls the subroutine
				// named by its SetRowPosition property instead.
				if (action.IsSetRowPositionAction())
				{
					confirmCode.AppendFormat("\r\n\t\tDo {0}", action.GetPropertyValue("SetRowPosition"));
				}
				else
				{
					confirmCode.AppendFormat("\r\n\t\tDo {0}", action.GetPropertyValue("UserSub"));
				}
				nothingConfirmed = false;
			}
			confirmCode.Append("\r\nEndCase");

			// When no conditional action was found the assembled text, an empty Do Case with a
			// hide line, is discarded and null is returned.
			if (!nothingConfirmed)
				return confirmCode.ToString();

			return null;
		}

		// Builds the ConfirmNo event body, which cancels a pending confirmation by clearing
		// ConfirmationSubId and hiding the confirmation table; returns null when
		// HasConditionalConfirm is false.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (HasConditionalConfirm())
			{
				// The escaped pair of quotes yields an empty string literal in the output, so the
				// result is two lines: the assignment of an empty value and the Visible = False
				// line.
				return $"&{getVariableName("ConfirmationSubId")} = \"\"\r\n{getControlName("TableConditionalConfirm")}.Visible = False";
			}
			return null;
		}

		// Static and independent of node state; returns a fixed one-line comment that becomes the
		// body of the U_RefreshPage subroutine declared in the attributes.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			string code = @"// This Method Will Be Invoked on Page PostBack";
			return code;
		}

		// Returns the fixed one-line comment used as the body of the U_StartPage subroutine; no
		// node data is read.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			string code = @"// This Method Will Be Invoked every Page Load";
			return code;
		}

		// Returns the fixed one-line comment used as the body of the U_OpenPage subroutine; like
		// the other two, it always yields the same text.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			string code = @"// This Method Will Be Invoked on Page Load only once";
			return code;
		}

		#endregion
	}
}
