/*
 * Appends generated event source lines to a caller-supplied StringBuilder, one fragment per
 * method, for a web form designer root node. The methods cover hiding grid columns at run time,
 * showing or hiding a conditional confirmation panel, and initializing combos, standalone actions
 * and security checks. None of them return a value: each writes straight into the builder, and a
 * method that has nothing to emit leaves the builder unchanged. Generated names are resolved
 * through GetVariableNameWithAmpersand and GetControlOrActionNameRoutine from the control, method
 * and variable declarations on the class. InitializeConditionalConfirm writes False into
 * ConfirmationRequired, and the code from CodeUpdateConditionalConfirmVariables later branches on
 * that variable, so both must agree on its name.
 */
extern alias Connector_v18;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Common;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Api;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Languages;
using Jalnora.SELDAZO.Common.Genexus;
using Jalnora.SELDAZO.Widgets.Layout;
using Jalnora.SELDAZO.WidgetsGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Widgets.Charts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These declarations supply the logical names that the generators below resolve, such as
	// TableConditionalConfirm, ConfirmationRequired, ConfirmationSubId and ActivityList. Renaming
	// an entry here without renaming its lookup breaks the generated code. Some generated names
	// carry an {InternalName} placeholder, such as SELDAZOFilterValuesSDT_{InternalName}.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", InLayout = true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", InLayout = true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", InLayout = true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", InLayout = true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", InLayout = true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", InLayout = true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", InLayout = true)]
	[MethodDef("ConfirmNo", MethodType_Enum.LocalEvent, MethodVisibilityType_Enum.Published, "'ConfirmNo'", IncludeConcurrency = true)]
	[MethodDef("ConfirmYes", MethodType_Enum.LocalEvent, MethodVisibilityType_Enum.Published, "'ConfirmYes'", IncludeConcurrency = true)]
	[MethodDef("StartPage", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Placeholder, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Placeholder, "'U_RefreshPage'")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", InLayout = true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", InLayout = true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.LocalEvent, MethodVisibilityType_Enum.Published, "GlobalEvents.SELDAZO_WizardConfirm", IncludeConcurrency = true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Placeholder, "'U_WizardConfirm'", IncludeConcurrency = true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Always, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Always, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Always, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Always, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Always, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Always, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Always, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Always, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Always, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Always, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Always, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Always, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Always, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Always, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Always, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Always , "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Always, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.LocalEvent, MethodVisibilityType_Enum.Visible, "Refresh")]
	[MethodDef("OpenPage", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Placeholder, "'U_OpenPage'")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Always, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.LocalEvent, MethodVisibilityType_Enum.Visible, "Start")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Always, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Always, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Always, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Always, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Always, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Always, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Always, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Always, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Always, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Always, "FoundColumn", true)]
	public partial class WebFormNode :
		Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
		Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor,
		IDynamicVariablesGenerator
	{

		#region Generated Methods

			#region Less Than Equal Greater Than and Form Control

			#region UpdateRunTimeSelection

			// Emits at most one statement: a Do call to the grid's HideShowColumns event routine.
			// It is written only when the grid has at least one hideable attribute, variable or
			// SDT variable. For example, a GridNode with two hideable attributes and no hideable
			// variables gets exactly one "Do <routine>" line.
			protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode) {
				IEnumerable<AttributeNode> Hideable_Atts;
				IEnumerable<VariableNode> Hideable_Variables;
				IEnumerable<SDTVariableNode> Hideable_SDTVariables;
				// Only GridNode grids can report hideable columns, so any other BaseGridNode
				// returns with nothing emitted. The "as GridNode" cast on the next call depends on
				// this check having passed.
				if (!(baseGridNode is GridNode))
					return;
				(baseGridNode as GridNode).GetHideableColumns(out Hideable_Atts, out Hideable_Variables, out Hideable_SDTVariables);

				// All three column sets must be empty to skip. A single hideable SDT variable is
				// enough to emit the call.
				if ((Hideable_Atts.IsEmpty() && Hideable_Variables.IsEmpty() && Hideable_SDTVariables.IsEmpty()))
					return;

				//Append the line
				sb.AppendFormat("\r\nDo {0}", baseGridNode.EventRoutine("HideShowColumns"));
			}
			#endregion

			#region UpdateConditionalConfirmVariables
			// Emits an If/Else block that runs in the generated event. When ConfirmationRequired
			// is True, it shows TableConditionalConfirm and hides the ConfirmationSubId variable;
			// otherwise it only hides the table. The Else branch never touches ConfirmationSubId,
			// so that variable keeps whatever visibility it had. Nothing is emitted unless
			// HasConditionalConfirm is true.
			protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
			{
				if (HasConditionalConfirm())
				{
					// Each fragment starts with "\r\n" so every generated statement lands on its
					// own line. The leading tab on the inner lines indents the block body.
					sb.AppendFormat("\r\nIf &{0} = True", this.GetVariableNameWithAmpersand("ConfirmationRequired"));
					sb.AppendFormat("\r\n	{0}.Visible = True", this.GetControlOrActionNameRoutine("TableConditionalConfirm"));
					sb.AppendFormat("\r\n	&{0}.Visible = False", this.GetVariableNameWithAmpersand("ConfirmationSubId"));
					sb.Append("\r\nElse");
					sb.AppendFormat("\r\n	{0}.Visible = False", this.GetControlOrActionNameRoutine("TableConditionalConfirm"));
					sb.Append("\r\nEndIf");
				}
			}
			#endregion

			#endregion

			#region InitializeComboActions
			// Walks every Combo element below this node, using the ".//Combo" selection. For each
			// one it appends that combo's Refresh-event initialization, passing an empty string,
			// an empty string and null as the other arguments. The foreach casts each match to
			// ComboNode, so every selected element must be a ComboNode.
			protected void CodeInitializeComboActions(StringBuilder sb) {
				foreach (ComboNode combo in SelectElements(@".//Combo"))
				{
					sb.Append(combo.Initialize("", Event_Type.Refresh, "", null));
				}
			}
			#endregion

			#region CheckAllSecurity
			// Builds the authorization block from the before and after fragments that
			// GetSecurityCode returns through its out parameters, called here with an empty string
			// and 1. The generated call is passed the ActivityList variable resolved by name from
			// the class declarations.
			protected void CodeCheckAllSecurity(StringBuilder sb) {
				string securityBefore, securityAfter;
				int backupSecurityUniqueID;
				// Emits nothing when GetSecurityCode returns false. The order below matters. The
				// list is created first, the before-code runs against it, and only then is
				// SELDAZOIsAuthorizedActivityList called on it. The after-code follows and can
				// read the result.
				if (this.GetSecurityCode("", 1, out securityBefore, out securityAfter, out backupSecurityUniqueID))
				{
					sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", this.GetVariableNameWithAmpersand("ActivityList"));
					sb.AppendFormat("\r\n{0}", securityBefore);
					sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", this.GetVariableNameWithAmpersand("ActivityList"));
					sb.AppendFormat("\r\n{0}", securityAfter);
				}
			}
			#endregion

			#region StandAlone Action Initialize
			// Appends Start-event initialization for every Action element, then for every Actions
			// element, so the generated Action code always comes before the Actions code. Each
			// selected element must implement IInitialize, or the foreach cast fails.
			protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
			{
				foreach (IInitialize actionWidget in SelectElements(@".//Action"))
				{
					sb.Append(actionWidget.Initialize("", Event_Type.Start, null, null));
				}
				// This second pass runs after all single Action elements, which keeps the emitted
				// order stable when both kinds exist.
				foreach (IInitialize actionsWidget in SelectElements(@".//Actions"))
				{
					sb.Append(actionsWidget.Initialize("", Event_Type.Start, null, null));
				}
			}

			// Mirrors AppendStandaloneActionStartEventInitializationCode with Event_Type.Refresh
			// and the same Action-then-Actions order. A change to the element selection in one
			// method likely needs the same change in the other.
			protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
			{
				foreach (IInitialize actionWidget in SelectElements(@".//Action"))
				{
					sb.Append(actionWidget.Initialize("", Event_Type.Refresh, null, null));
				}
				foreach (IInitialize actionsWidget in SelectElements(@".//Actions"))
				{
					sb.Append(actionsWidget.Initialize("", Event_Type.Refresh, null, null));
				}
			}
			#endregion
			#region ConditionalConfirm
			// Emits the Start-time reset for the conditional confirmation, and only when
			// HasConditionalConfirm is true. The reset sets ConfirmationRequired to False so the
			// later If block in the generated code starts from a known value. With the WebPanel
			// generator this emits one line; with any other generator it also hides
			// ConfirmationSubId, giving two lines.
			protected void InitializeConditionalConfirm(StringBuilder sb)
			{
				if (HasConditionalConfirm())
				{
					sb.AppendFormat("\r\n&{0} = False", this.GetVariableNameWithAmpersand("ConfirmationRequired"));
					// The extra visibility line is skipped only for
					// WebFormGenerators_Enum.WebPanel. Every other generator value gets it.
					if(this.WebFormGenerator != WebFormGenerators_Enum.WebPanel)
					{
						sb.AppendFormat("\r\n&{0}.Visible = False", this.GetVariableNameWithAmpersand("ConfirmationSubId"));
					}
				}
			}
			#endregion
		#endregion

	}
}
