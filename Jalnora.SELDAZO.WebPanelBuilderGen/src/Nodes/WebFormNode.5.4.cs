/*
 * Generates source text for a form's refresh-time action setup and for the events that answer a
 * conditional confirmation dialog. The refresh and initialization helpers append lines to a
 * caller-supplied StringBuilder, while the confirm-event generators return a whole event body as a
 * string or null. The four confirm events come in pairs split by WebFormGenerator: ConfirmYes and
 * ConfirmNo produce code only for WebComponent, and ConfirmDialogOK and ConfirmDialogCancel only
 * for Standalone. Both OK paths share one builder that dispatches on the ConfirmationSubId
 * variable, and both cancel paths share GenerateConfirmCancelEventContents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, MethodDef and ControlDef attributes declare the variables, events and
	// controls this node can contribute, each with a key name and a generated name. Methods below
	// refer to them by key through GetAttNameRef and GetControlNameRef, for example
	// "ConfirmationRequired", "ConfirmationSubId" and "ConditionalConfirmDialog", so renaming a
	// key here means changing those lookups too.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Guid")]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.DeclarationOnly, "HttpRequest", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.DeclarationOnly, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.DeclarationOnly, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.DeclarationOnly, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.DeclarationOnly, "Window", false)]

	// N-tiers
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.DeclarationOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.DeclarationOnly, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.DeclarationOnly, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.DeclarationOnly, "GridStateKey", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.DeclarationOnly, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.DeclarationOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.DeclarationOnly, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.DeclarationOnly, "ServerDateVariable", true)]
	[VariableDef("OutFile")]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.DeclarationOnly, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.DeclarationOnly, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.DeclarationOnly, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.DeclarationOnly, "ModalEventReturnValues", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.DeclarationOnly, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.DeclarationOnly, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.DeclarationOnly, "FoundColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.DeclarationOnly, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.DeclarationOnly, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.DeclarationOnly, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.DeclarationOnly, "WizardItemIndex", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.DeclarationOnly, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.DeclarationOnly, "GridColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.DeclarationOnly, "SavedGridView", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.DeclarationOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.DeclarationOnly, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.DeclarationOnly, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.DeclarationOnly, "PopOverControlsItem", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.DeclarationOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.DeclarationOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	// Modal
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]

	// WizardConfirm
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.DeclarationOnly, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.DeclarationOnly, "ConfirmationRequired", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.DeclarationOnly, "WizardMainSDT", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]

	// WebComponents
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends refresh initialization code for every IInitialize node matched by ".//Action"
		// and then by ".//Actions". Each call passes an empty first argument, Event_Type.Refresh
		// and two nulls. Because the queries run in this order, the code of every single Action
		// comes before the code of every Actions group, and nothing is appended when neither query
		// matches.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			foreach (IInitialize initNode in SelectElements<IInitialize>(".//Action"))
			{
				// The Initialize result is appended as returned, with no separator, so each node's
				// output must supply its own line breaks.
				sb.Append(initNode.Initialize("", Event_Type.Refresh, null, null));
			}
			foreach (IInitialize initNode in SelectElements<IInitialize>(".//Actions"))
			{
				sb.Append(initNode.Initialize("", Event_Type.Refresh, null, null));
			}
		}

		// Emits nothing unless HasConditionalConfirm() is true. Otherwise it first resets the
		// confirmation flag. If GetAttNameRef returns "ConfirmationRequired", the first line reads
		// "&ConfirmationRequired = False".
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				sb.AppendLine("&" + this.GetAttNameRef("ConfirmationRequired") + " = False");
				// Every generator except Standalone also gets a line hiding ConfirmationSubId.
				// Standalone forms use the ConfirmDialog control events instead, as
				// GenerateConfirmDialogOKEvent shows.
				if (WebFormGenerator != WebFormGenerators_Enum.Standalone)
				{
					sb.AppendLine("&" + this.GetAttNameRef("ConfirmationSubId") + ".Visible = False");
				}
			}
		}

		// Body of the 'ConfirmYes' event. It is built only for the WebComponent generator and is
		// null for every other one.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			// Standalone and any other generator fall through here. Standalone gets its OK
			// handling from GenerateConfirmDialogOKEvent, so at most one of the two OK events has
			// a body for a given generator.
			if (WebFormGenerator != WebFormGenerators_Enum.WebComponent)
			{
				return null;
			}
			return this.GenerateConfirmOKEventContents();
		}

		// Body of the dialog's OnOKClicked event. It is built only for the Standalone generator
		// and is null otherwise, mirroring GenerateConfirmYesEvent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
		public string GenerateConfirmDialogOKEvent()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.Standalone)
			{
				return null;
			}
			return this.GenerateConfirmOKEventContents();
		}

		// Builds the shared OK handler: hide the dialog, then a Do Case with one branch per
		// conditionally confirmed action and an optional wizard branch. Each branch tests
		// ConfirmationSubId against a sub name, so the value stored there before the dialog opened
		// picks the code that runs. Returns null when there are no such actions and no wizard
		// confirmation.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// Matches Action elements at any depth whose Confirm attribute is exactly
			// "Conditional". Other Confirm values never get a branch.
			IEnumerable<ActionNode> dialogRequired = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");
			if (dialogRequired.Any() || HasWizardWithConfirm())
			{
				StringBuilder sb = new StringBuilder();
				// The dialog is hidden before the case logic, so it is already closed whichever
				// branch runs.
				sb.AppendLine(this.GetControlNameRef("ConditionalConfirmDialog") + ".Visible = False");
				sb.AppendLine("Do Case");
				foreach (ActionNode userAction in dialogRequired.OfType<ActionNode>())
				{
					// The branch value is the action's UserSub as a quoted literal. For example,
					// an action whose UserSub is "U_Delete" produces Case &ConfirmationSubId =
					// !"U_Delete", assuming GetAttNameRef returns the plain name.
					sb.AppendLine("Case &" + this.GetAttNameRef("ConfirmationSubId") + " = !\"" + userAction.GetPropertyValueAsString("UserSub") + "\"");
					// Grid actions only call their SetRowPosition sub here. Their user
					// instructions and UserSub call are not emitted in this branch.
					if (userAction.IsInGrid)
					{
						sb.AppendLine("Do " + userAction.GetPropertyValueAsString("SetRowPosition"));
					}
					else
					{
						// The blank line keeps the Case line apart from the instruction lines that
						// GenerateUserInstructions writes into the same builder.
						sb.AppendLine();
						// Writes the action's control, event and parameter handling into sb,
						// qualified by this form's full name, so the sub called on the next line
						// runs after those instructions.
						GenerateUserInstructions(userAction.Control, userAction.Event, userAction.UserParameters, userAction.TrueParameter, userAction.FalseParameter, this.GetFullName(), sb);
						sb.AppendLine("Do " + userAction.GetPropertyValueAsString("UserSub"));
					}
				}
				// The wizard branch is appended after all action branches, and
				// HasWizardWithConfirm() is evaluated again here. It is therefore present exactly
				// when the wizard condition held, whether or not any actions matched.
				if (HasWizardWithConfirm())
				{
					// The wizard main node's FinishSub is used both as the literal compared with
					// ConfirmationSubId and as the sub that the branch calls.
					sb.AppendLine("Case &" + this.GetAttNameRef("ConfirmationSubId") + " = !\"" + this.GetWizardMainNode().GetPropertyValueAsString("FinishSub") + "\"");
					sb.AppendLine("Do " + this.GetWizardMainNode().GetPropertyValueAsString("FinishSub"));
				}
				// EndCase is always written once whenever this builder runs, even when the only
				// branch is the wizard one.
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			return null;
		}

		// Body of the 'ConfirmNo' event. Like ConfirmYes, it is produced only for WebComponent and
		// is null for every other generator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (WebFormGenerator != WebFormGenerators_Enum.WebComponent)
			{
				return null;
			}
			return this.GenerateConfirmCancelEventContents();
		}

		// Body of the dialog's OnCancelClicked event. It is produced only for Standalone, so it
		// pairs with GenerateConfirmNoEvent the same way the two OK events pair.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			// A generator that is neither WebComponent nor Standalone gets null from both cancel
			// events, just as it does from both OK events.
			if (WebFormGenerator != WebFormGenerators_Enum.Standalone)
			{
				return null;
			}
			return this.GenerateConfirmCancelEventContents();
		}
	}
}
