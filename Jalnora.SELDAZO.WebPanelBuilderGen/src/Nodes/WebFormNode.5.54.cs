/*
 * Generates the event source text of a web form node: the handlers for the conditional-confirm
 * dialog, placeholder bodies for the user subroutines, and the Refresh event. Each public method
 * is tied by a BaseDesignerNodeMethodImplementer attribute to a method key declared in a MethodDef
 * attribute on the class. The confirm handlers share the ConfirmationSubId variable and the
 * TableConditionalConfirm control. Refresh follows one of two orders of generated calls, chosen by
 * what InitializesOnRefresh reports for the root node. Both orders wrap their output in
 * layout-supplied Refresh code.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Launcher;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.VisualEditors.DragAndDrop;
using Jalnora.SELDAZO.Modules.Core;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.KPM.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.KPM.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.KPM.Services;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ToolsUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm.UserStories;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef, ControlDef and VariableDef attributes declare the events, form controls and
	// variables this node contributes, each under the key given as the first argument. GetMethod,
	// GetVariable and ControlCodeMap below look these up by that key.
	[MethodDef("ConfirmNo", MethodType_Enum.NoSuper, MethodVisibilityType_Enum.VisibleInIDE, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.NoSuper, MethodVisibilityType_Enum.VisibleInIDE, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.SubNotDeletable, MethodVisibilityType_Enum.VisibleDisabled, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.SubNotDeletable, MethodVisibilityType_Enum.VisibleDisabled, "'U_RefreshPage'", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "ContextHelpUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.VisibleInIDE, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.NoSuper, MethodVisibilityType_Enum.VisibleInIDE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SubNotDeletable, MethodVisibilityType_Enum.VisibleDisabled, "'U_WizardConfirm'", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VisibleInIDE, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.VisibleInIDE, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.VisibleInIDE, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.VisibleInIDE, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VisibleInIDE, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.VisibleInIDE, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VisibleInIDE, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VisibleInIDE, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.NoSuper, MethodVisibilityType_Enum.MainSub, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.SubNotDeletable, MethodVisibilityType_Enum.VisibleDisabled, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.NoSuper, MethodVisibilityType_Enum.MainSub, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Builds the ConfirmYes body. It first hides the confirm table, then writes a Do Case with
		// one Case per action marked for conditional confirmation. Each Case compares
		// ConfirmationSubId with that action's UserSub name. With two such actions A and B, the
		// output holds Case &ConfirmationSubId = !"A" and Case &ConfirmationSubId = !"B", each
		// followed by its Do line.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("{0}.Visible = False", base.ControlCodeMap["TableConditionalConfirm"]);
			stringBuilder.Append("\r\nDo Case");
			bool hasConditionalActions = false;
			// The XPath selects conditional-confirm actions at any depth under this node, not only
			// direct children.
			foreach (ActionNode item in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				stringBuilder.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetVariable("ConfirmationSubId").Name, item.UserSub);
				// An action configured to set the row position calls its SetRowPosition subroutine
				// here instead of its UserSub.
				if (!item.ConfigSetRowPosition)
				{
					stringBuilder.AppendFormat("\r\n\t\tDo {0}", item.UserSub);
				}
				else
				{
					stringBuilder.AppendFormat("\r\n\t\tDo {0}", item.SetRowPosition);
				}
				// Records that at least one Case was written, so the result below can tell an
				// empty Do Case from a real one.
				hasConditionalActions = true;
			}
			stringBuilder.Append("\r\nEndCase");
			// Without conditional actions, the text built so far (hide the table, then an empty Do
			// Case/EndCase) is discarded and null is returned instead of an event body.
			if (hasConditionalActions)
			{
				return stringBuilder.ToString();
			}
			return null;
		}

		// Builds the ConfirmNo body, which clears ConfirmationSubId to an empty string and hides
		// the confirm table. When HasConditionalConfirm is false it returns null, matching
		// ConfirmYes, which also returns null when there are no conditional actions.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (HasConditionalConfirm())
			{
				return String.Format("&{0} = \"\"\r\n{1}.Visible = False", GetVariable("ConfirmationSubId").Name, base.ControlCodeMap["TableConditionalConfirm"]);
			}
			return null;
		}

		// These three static methods return fixed bodies for the user-editable subroutines
		// RefreshPage, StartPage and OpenPage. The only content is a generated-code comment
		// stating when the subroutine runs.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Default StartPage body; GenerateRefreshEvent calls StartPage only on its initialization
		// path.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// Default OpenPage body; nothing in the code shown here calls it.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

		// Assembles the Refresh event. Layout Refresh code comes first and dynamic layout standard
		// code comes last, and both branches end by calling the RefreshPage user subroutine.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The choice is made from the root node of the instance, not from this node. The as
			// cast yields null when the root is not a WebFormNode.
			bool initializeOnRefresh = InitializesOnRefresh(Instance.Root as WebFormNode);
			StringBuilder sb = new StringBuilder();
			AppendEventCodeFromLayout(sb, "Refresh");
			// Initialization path. Security and the wizard SDT load, which runs only when a wizard
			// main node exists, come before StartPage. StartPage runs before the confirm state,
			// grids, attributes and variables are initialized.
			if (initializeOnRefresh)
			{
				AppendMainObjectSecurityCode(sb);
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sb);
				}
				sb.AppendFormat("\r\nDo {0}", GetMethod("StartPage").Name);
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);
				// For each grid this updates multiple selection, run-time selection and SDT
				// routines, then emits a blank line.
				foreach (BaseGridNode current in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, current);
					CodeUpdateRunTimeSelection(sb, current);
					CodeUpdateSDTRoutines(sb, current);
					sb.AppendLine();
					if (current.HasConditions)
					{
						// Grid conditions are written to a separate builder, so the If/EndIf
						// wrapper is left out when a grid produces no condition text.
						StringBuilder stringBuilder = new StringBuilder();
						current.AppendConditions(stringBuilder);
						if (!string.IsNullOrEmpty(stringBuilder.ToString()))
						{
							// The wrapper makes the grid conditions apply only when the request
							// method is GET.
							sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sb.Append(stringBuilder);
							sb.AppendLine("EndIf");
						}
					}
				}
				// Combo actions, security checks and attribute SDT routines follow the grid loop,
				// so they see the grids already set up.
				CodeInitializeComboActions(sb);
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				// RefreshPage comes after the security checks, so user code runs last on this
				// path.
				sb.AppendFormat("\r\nDo {0}", GetMethod("RefreshPage").Name);
			}
			else
			{
				foreach (BaseGridNode current in SelectGrids())
				{
					current.AppendRefreshCode(sb);
					CodeUpdatePagingControls(sb, current);
					CodeUpdateMultipleSelectionVariables(sb, current);
					CodeUpdateRunTimeSelection(sb, current);
					CodeUpdateSDTRoutines(sb, current);
				}
				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				// In this branch the attribute SDT routines come before CodeCheckAllSecurity. The
				// initialization branch uses the opposite order.
				CodeUpdateAttributesSDTRoutines(sb);
				CodeCheckAllSecurity(sb);
				sb.AppendFormat("\r\nDo {0}", GetMethod("RefreshPage").Name);
			}
			// Appended after RefreshPage on both paths, so the dynamic layout code follows the
			// user subroutine call.
			AppendDynamicLayoutStandardCode(sb, "Refresh");
			return sb.ToString();
		}
	}
}
