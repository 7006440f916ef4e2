/*
 * Builds pieces of generated event source for a web form node by appending text to a StringBuilder
 * supplied by the caller. Each protected helper checks the form's element tree or its settings,
 * and only when that check passes does it emit lines built from variable and control names
 * resolved through GetVar, GetComp or node capabilities. The helpers share no state of their own,
 * so the output order is simply the order in which they are called. Every appended fragment starts
 * with a line break inside its verbatim literal, which puts consecutive fragments on separate
 * generated lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.Eventing.Reader;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition below registers a key for the node with a type or visibility and a name
	// string. A few names contain an {InternalName} placeholder, and several entries are
	// referenced by key in the methods of this class, such as ConfirmationRequired,
	// ConfirmationSubId, TableConditionalConfirm and ActivityList.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Refresh", false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]

	[MethodDef("RefreshPage", MethodType_Enum.Expand, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Expand, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Expand, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "PopOver_UC.ClearComponent", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Expand, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]

	// PopOver
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

	{
		// Emits a single "Do" call to the grid's HideShowColumns capability, and only for a
		// stateable GridNode that has at least one hideable column of any kind. If the grid has no
		// hideable attributes, two hideable variables and no hideable SDT variables, the call is
		// emitted. If all three sets are empty, nothing is written.
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The type test comes before the cast, so a BaseGridNode that is not a GridNode is
			// skipped instead of failing the cast.
			if (baseGridNode is GridNode && ((GridNode)(baseGridNode)).IsGridStateable)
			{
				IEnumerable<AttributeNode> hideableAttributes_;
				IEnumerable<VariableNode> hideableVariables_;
				IEnumerable<SDTVariableNode> hideableSdtVariables_;
				((GridNode)(baseGridNode)).GetHideableColumns(out hideableAttributes_, out hideableVariables_, out hideableSdtVariables_);
				// The negated conjunction is true as soon as any one of the three sequences has an
				// element.
				if (!(hideableAttributes_.IsEmpty() && hideableVariables_.IsEmpty() && hideableSdtVariables_.IsEmpty()))
				{
					sb.AppendFormat(@"
Do {0}", baseGridNode.GetCapability("HideShowColumns"));
				}
			}
		}

		// Emits a generated If/Else that shows TableConditionalConfirm while the
		// ConfirmationRequired variable is True and hides it otherwise. When the table is shown,
		// the ConfirmationSubId variable is hidden at the same time. Nothing is written when the
		// form has no conditional confirm.
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				sb.AppendFormat(@"
If &{0} = True", this.GetVar("ConfirmationRequired"));
				// The leading tab in this literal indents the generated statement under its If,
				// and the same applies to the two lines that follow.
				sb.AppendFormat(@"
	{0}.Visible = True", this.GetComp("TableConditionalConfirm"));
				sb.AppendFormat(@"
	&{0}.Visible = False", this.GetVar("ConfirmationSubId"));
				sb.AppendFormat(@"
Else");
				sb.AppendFormat(@"
	{0}.Visible = False", this.GetComp("TableConditionalConfirm"));
				sb.AppendFormat(@"
EndIf");
			}
		}


		// Appends Refresh-time initialization for every Combo element anywhere under this form,
		// skipping any combo that has a prompt reference.
		protected void CodeInitializeComboActions(StringBuilder sb)
		{
			foreach (ComboNode comboNode in SelectElements(".//Combo"))
			{
				if (comboNode.PromptRef == null)
				{
					// The empty strings and Event_Type.Refresh are passed straight to the combo,
					// and the code it returns is appended unchanged.
					sb.Append(comboNode.Initialize("", Event_Type.Refresh, ""));
				}
			}
		}

		// Asks GetSecurityCode for a prefix and a security check block. When it reports success,
		// the method emits four parts in a fixed order: create a new activity list, write the
		// prefix text, call SELDAZOIsAuthorizedActivityList with that list, then write the check
		// code. This places the check code after the authorization call in the generated text.
		// When GetSecurityCode returns false, nothing is emitted.
		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			string prefix;
			string securityCheckCode;
			int nSecurityPartCount;
			if (GetSecurityCode("", 1, out prefix, out securityCheckCode, out nSecurityPartCount))
			{
				// The activity list variable is created before the prefix and the call, so the
				// generated call always receives a freshly created list.
				sb.AppendFormat(@"
&{0} = new SELDAZOActivityList()", this.GetVar("ActivityList"));
				sb.AppendFormat(@"
{0}", prefix);
				sb.AppendFormat(@"
SELDAZOIsAuthorizedActivityList.Call(&{0})", this.GetVar("ActivityList"));
				sb.AppendFormat(@"
{0}", securityCheckCode);
			}
		}

		// Collects Start-event initialization from every Action element and then every Actions
		// element under this form. All Action output comes before any Actions output.
		protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
		{
			foreach (IInitialize node in SelectElements(".//Action"))
			{
				// A null third argument is passed here, unlike the empty string that the combo
				// initialization passes.
				sb.Append(node.Initialize("", Event_Type.Start, null));
			}
			foreach (IInitialize node in SelectElements(".//Actions"))
			{
				sb.Append(node.Initialize("", Event_Type.Start, null));
			}
		}


		// This is the Refresh-event counterpart of the Start-event method above, and it keeps the
		// same order: Action elements first, then Actions elements.
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			foreach (IInitialize node in SelectElements(".//Action"))
			{
				sb.Append(node.Initialize("", Event_Type.Refresh, null));
			}
			foreach (IInitialize node in SelectElements(".//Actions"))
			{
				sb.Append(node.Initialize("", Event_Type.Refresh, null));
			}
		}

		// Resets the conditional-confirm state at initialization by emitting ConfirmationRequired
		// = False. It pairs with CodeUpdateConditionalConfirmVariables, which later shows or hides
		// TableConditionalConfirm based on that flag.
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				sb.AppendFormat(@"
&{0} = False", this.GetVar("ConfirmationRequired"));
				// The ConfirmationSubId visibility line is emitted only when WebFormGenerator
				// holds a value other than the enum's default, so forms using the default
				// generator get just the flag reset.
				if (WebFormGenerator != default(WebFormGenerators_Enum))
				{
					sb.AppendFormat(@"
&{0}.Visible = False", this.GetVar("ConfirmationSubId"));
				}
			}
		}
	}
}
