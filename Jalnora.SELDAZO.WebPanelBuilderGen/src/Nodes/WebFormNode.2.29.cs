/*
 * Builds fragments of generated event source code for a web form node: each method appends text to
 * a StringBuilder supplied by the caller and never clears it, so the final text follows the order
 * in which the caller invokes them. Most fragments begin with "\r\n", so each lands on a new line
 * after whatever the builder already holds. The fragments cover a grid's hide/show column call,
 * the conditional confirmation table's visibility, refresh initialization of combos, an activity
 * list authorization check, and Start or Refresh initialization of stand-alone actions. Several
 * helpers emit nothing when their precondition fails, such as no hideable columns, no conditional
 * confirm, or no security code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef names declared here are the same keys the methods below pass
	// to NodeRef and VariableNodeRef, such as TableConditionalConfirm, ConfirmationRequired,
	// ConfirmationSubId and ActivityList.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true), ControlDef("ButtonConfirmNo", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true), ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true), ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true), ControlDef("Section_CondConf_Dialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true), ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true), ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "PopOver_Section", true), ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true), ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true), ControlDef("TableConditionalConfirm", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true), MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false), MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true), MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false), MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_StartPage'", false), MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true), MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent", true), MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent", true), MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true), MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "PopOver_UC", true), NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title"), ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false), VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false), VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false), VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true), VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true), VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false), VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true), VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true), VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true), VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true), VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true), VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true), VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true), VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true), VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false), VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true), VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true), VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true), VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true), VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true), VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true), VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true), VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true), VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true), VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true), MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.External, "Start", false), MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.External, "Refresh", false), VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true), VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true), VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true), VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true), VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true), VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true), VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true), VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true), VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true), VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true), VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true), VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties"), VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Emits a call to the grid's HideShowColumns routine, but only for a GridNode that reports
		// at least one hideable column of any kind.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(System.Text.StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Any other BaseGridNode subtype makes the cast yield null, and the method then
			// appends nothing.
			GridNode gridNode = baseGridNode as GridNode;
			if((null!=gridNode))
			{
				IEnumerable<AttributeNode> attributeNodes;
				IEnumerable<VariableNode> stdNodes;
				IEnumerable<SDTVariableNode> sdtNodes;
				// Hideable columns come back split into three groups: attributes, standard
				// variables and SDT variables.
				gridNode.GetHideableColumns(out attributeNodes, out stdNodes, out sdtNodes);
				// One non-empty group is enough. For example, a grid with one hideable attribute
				// and no hideable variables still gets the call.
				if((!attributeNodes.IsEmpty() || !stdNodes.IsEmpty() || !sdtNodes.IsEmpty()))
				{
					// NodeRef is called on the grid node rather than on the form, so the emitted
					// name is the HideShowColumns routine belonging to that grid.
					sb.AppendFormat("\r\nDo {0}", baseGridNode.NodeRef("HideShowColumns"));
				}
			}
		}
		// Emits an If/Else block that shows or hides the conditional confirmation table at run
		// time. The whole block is skipped when HasConditionalConfirm returns false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(System.Text.StringBuilder sb)
		{
			if(HasConditionalConfirm())
			{
				// The emitted test reads the ConfirmationRequired variable, prefixed with & as the
				// generated language's variable marker.
				sb.AppendFormat("\r\nIf &{0} = True", this.VariableNodeRef("ConfirmationRequired"));
				sb.AppendFormat("\r\n\t{0}.Visible = True", this.NodeRef("TableConditionalConfirm"));
				// In the True branch, the ConfirmationSubId variable is also set to not visible.
				// The Else branch only hides the table and leaves that variable's visibility
				// unchanged.
				sb.AppendFormat("\r\n\t&{0}.Visible = False", this.VariableNodeRef("ConfirmationSubId"));
				sb.Append("\r\nElse");
				sb.AppendFormat("\r\n\t{0}.Visible = False", this.NodeRef("TableConditionalConfirm"));
				sb.Append("\r\nEndIf");
			}
		}
		// Appends the Refresh-event initialization code of every Combo element found anywhere
		// under this node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(System.Text.StringBuilder sb)
		{
			// The ".//Combo" path selects descendants at any depth, and foreach casts each result
			// to ComboNode.
			foreach(ComboNode comboNode in base.SelectElements(".//Combo"))
			{
				// Each combo gets an empty first and third argument and a null fourth one.
				// Whatever the combo returns is appended as is, so an empty result adds no text.
				sb.Append(comboNode.Initialize("", Event_Type.Refresh, "", null));
			}
		}
		// Emits an authorization check built around the ActivityList variable, and only when
		// GetSecurityCode returns true for an empty first argument and a level of 1.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeCheckAllSecurity(System.Text.StringBuilder sb)
		{
			string acSection;
			string eventCode;
			int option;
			if(GetSecurityCode("", 1, out acSection, out eventCode, out option))
			{
				// The list is recreated before acSection is written, so the section always starts
				// from a fresh SELDAZOActivityList.
				sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", this.VariableNodeRef("ActivityList"));
				sb.AppendFormat("\r\n{0}", acSection);
				// The list is passed to the authorization call only after acSection has been
				// appended, so any code in acSection runs on the list before the call receives it.
				sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", this.VariableNodeRef("ActivityList"));
				// eventCode is placed after the call, so it sees the list as the call left it. The
				// option value returned by GetSecurityCode is not used here.
				sb.AppendFormat("\r\n{0}", eventCode);
			}
		}
		// Appends Start-event initialization for stand-alone actions: first every single Action
		// descendant, then every Actions group. Reordering the two loops changes the order of the
		// generated code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStandaloneActionStartEventInitializationCode(System.Text.StringBuilder sb)
		{
			foreach(IInitialize actionsNode in SelectElements(".//Action"))
			{
				// Unlike the combo initialization, the third and fourth arguments are both null.
				sb.Append(actionsNode.Initialize("", Event_Type.Start, null, null));
			}
			foreach(IInitialize actionsNode in SelectElements(".//Actions"))
			{
				sb.Append(actionsNode.Initialize("", Event_Type.Start, null, null));
			}
		}
		// Mirrors the Start-event method, with the same selection paths, the same
		// Action-then-Actions order and the same null arguments, but passes Event_Type.Refresh. A
		// change to one method usually needs the matching change in the other.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(System.Text.StringBuilder sb)
		{
			foreach(IInitialize actionsNode in SelectElements(".//Action"))
			{
				sb.Append(actionsNode.Initialize("", Event_Type.Refresh, null, null));
			}
			foreach(IInitialize actionsNode in SelectElements(".//Actions"))
			{
				sb.Append(actionsNode.Initialize("", Event_Type.Refresh, null, null));
			}
		}
	}
}
