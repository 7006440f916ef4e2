/*
 * Builds the source text for the web form's conditional confirmation events and for three
 * placeholder page subroutines, returning each as a string. InitializeConditionalConfirm appends
 * lines that reset the confirmation flag and, for non-default generators, hide the
 * ConfirmationSubId variable. GenerateConfirmYesEvent and GenerateConfirmNoEvent both emit a Do
 * Case that branches on ConfirmationSubId, one case per selected Action node, so that variable
 * decides which action's subroutine the generated event runs. Both events also hide
 * TableConditionalConfirm. The three static generators return fixed comment text as the bodies of
 * the RefreshPage, StartPage and OpenPage subroutines.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Text;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Collections;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Objects;
	using Jalnora.Genexus.Common.Parts.SDT;
	using Jalnora.Genexus.Common.Parts.WebForm;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.GeneratedCodeHelpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Interop.TableDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.MultiRow;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
	using LanviRa.Resources;

	// The keys passed to GetProperty in this file appear among these declarations, such as
	// ConfirmationRequired, ConfirmationSubId and TableConditionalConfirm, as do the ConfirmYes,
	// ConfirmNo, RefreshPage, StartPage and OpenPage methods that the
	// BaseDesignerNodeMethodImplementer attributes below refer to.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Level0, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Level0, "InCollection", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Level0, "GridState", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Level0, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Level0, "ActivityList", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Level0, "ConfirmationSubId", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Level0, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Level0, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableLineSeparatorContextHelpContainer", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Auxiliary, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[MethodDef("OpenPage", MethodType_Enum.Level0, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Level0, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Level0, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Level0, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
									   IVariablesGenerator,
									   IMethodsGenerator,
									   IWebFormGenerator,
									   IRulesGenerator,
									   Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
									   Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
									   IAbstractWebFormGenerator,
									   ISelectWebFormGenerator,
									   INodeIsVisibleProperty,
									   ILanviRaPreview,
									   IHTMLFormProcessor,
									   IDynamicVariablesGenerator,
									   IPopOverGenerator,
									   IForm
	{
		#region Page Events methods

		/// <summary>
		/// Initializes the conditional confirm.
		/// </summary>
		/// <param name="sb">The builder the code is appended to.</param>
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			// When the form has no conditional confirm nothing is appended, so the caller's
			// builder is left exactly as it was.
			if (HasConditionalConfirm())
			{
				// Each appended line starts with "\r\n" rather than ending with one, so the text
				// continues cleanly after whatever the caller already wrote; if the property
				// resolves to ConfirmationRequired, the line reads "&ConfirmationRequired =
				// False".
				sb.AppendFormat("\r\n&{0} = False", GetProperty("ConfirmationRequired"));

				// The ConfirmationSubId variable is hidden only when WebFormGenerator is not
				// Default; with the Default generator only the flag reset is emitted.
				if (WebFormGenerator != WebFormGenerators_Enum.Default)
				{
					sb.AppendFormat("\r\n&{0}.Visible = False", GetProperty("ConfirmationSubId"));
				}
			}
		}
		#endregion

		#region IMethodsGenerator Members
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			// The builder holds the whole event body; it is thrown away and null returned if no
			// Action matches.
			StringBuilder sb = new StringBuilder();

			// Set to true by the first matching action, so that after the loop it shows whether
			// any Case line was written.
			bool bContent = false;

			// The table is hidden before the dispatch, so the confirmation dialog closes whichever
			// case runs, including when no case matches at run time.
			sb.AppendFormat("{0}.Visible = False", GetProperty("TableConditionalConfirm"));
			sb.Append("\r\nDo Case");

			// Selects every descendant Action whose Confirm attribute equals "Conditional"; each
			// match is read as an ActionNode in the loop.
			IBaseCollection<BaseDesignerNode> nodes = SelectElements(".//Action[@Confirm = \"Conditional\"]");
			foreach (ActionNode action in nodes)
			{
				bContent = true;

				// Each case compares the sub-id variable with the action's UserSub as a string
				// literal; an action whose UserSub is U_Save yields a Case on !"U_Save" followed
				// by Do U_Save.
				sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetProperty("ConfirmationSubId"), action.GetProperty("UserSub"));
				// When SkipFunctionCall is set, the case calls the action's SetRowPosition
				// subroutine instead of its UserSub, although the Case test still uses UserSub.
				if (action.SkipFunctionCall)
				{
					sb.AppendFormat("\r\n\t\tDo {0}", action.GetProperty("SetRowPosition"));
				}
				else
				{
					sb.AppendFormat("\r\n\t\tDo {0}", action.GetProperty("UserSub"));
				}
			}

			sb.Append("\r\nEndCase");

			// Returning null instead of the text avoids emitting a Do Case block with no cases,
			// which is what the builder holds when no conditional action exists.
			if (bContent)
			{
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// Unlike the ConfirmYes generator, this one is gated on HasConditionalConfirm, and
			// once it passes it always returns text, even when no action qualifies for a ConfirmNo
			// case.
			if (HasConditionalConfirm())
			{
				StringBuilder sb = new StringBuilder();

				// A narrower query than ConfirmYes uses: an action must also have
				// GenerateConfirmNoSubroutine set to "True" before it gets a case here.
				IBaseCollection<BaseDesignerNode> nodes = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
				// The Any check skips the Do Case block when no action qualifies, so only the two
				// reset lines below are emitted.
				if (nodes.Any())
				{
					sb.AppendLine("Do Case");

					foreach (ActionNode action in nodes)
					{
						// AppendLine ends each line with Environment.NewLine instead of prefixing
						// "\r\n", so the returned text ends with a line break.
						sb.AppendLine("Case &" + GetProperty("ConfirmationSubId") + " = !\"" + action.GetProperty("UserSub") + "\"");
						// Calls the action's ConfirmNo subroutine, not its UserSub, which is used
						// only in the Case comparison.
						sb.AppendLine("Do " + action.GetProperty("ConfirmNo"));
					}
					sb.AppendLine("EndCase");
				}

				// The sub-id is cleared only after the Do Case, because the dispatch must still
				// read it; clearing it first would make every case miss.
				sb.AppendLine("&" + GetProperty("ConfirmationSubId") + " = \"\"");
				// As in the ConfirmYes event, the confirmation table is hidden so the dialog
				// closes after a No answer.
				sb.AppendLine(GetProperty("TableConditionalConfirm") + ".Visible = False");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			// Static and constant: the returned text is itself a comment, so the generated
			// RefreshPage subroutine has a body that does nothing.
			return "// This Method Will Be Invoked on Page PostBack";
		}
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			// Returns a fixed comment as the StartPage subroutine body, regardless of the node's
			// properties.
			return "// This Method Will Be Invoked every Page Load";
		}
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			// Returns a fixed comment as the OpenPage subroutine body; none of these three
			// placeholder methods reads node state.
			return "// This Method Will Be Invoked on Page Load only once";
		}
		#endregion
	}
}
