/*
 * Emits fragments of event source code for a web form designer node by appending text statements
 * to a caller-supplied StringBuilder. Each method checks a condition on the node or its
 * descendants, and writes nothing when that condition does not hold. The conditions are runtime
 * column selection on a grid, a conditional confirmation, combos with actions, an Entry security
 * rule, and standalone actions. Names in the emitted text come from property values looked up by
 * keys that match the control and variable definitions on the class, and variable names get a
 * leading ampersand. The methods share no state beyond the builder, so the caller decides the
 * order in which fragments reach it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.SELDAZO.Common;
using Jalnora.Genexus.SELDAZO.Common.Expressions;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Common.Helpers.Forms;
using Jalnora.Genexus.Common.Abstracts;
using Jalnora.Genexus.SELDAZO.Common.Expressions.Functions;
using Jalnora.SELDAZO.Common.Expressions.Admin.Element;
using Jalnora.SELDAZO.Common.Expressions.Admin.HTMLParts;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.WebComponent;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.SELDAZO.Common.Collections;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Component;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the controls, methods and variables the node contributes. The first argument of
	// each definition is the key the code below passes to property lookups, such as
	// ConfirmationRequired, ActivityList and TableConditionalConfirm. The fourth argument of
	// ControlDef is a separate name string, for example I_ButtonConfirmYes for the
	// ButtonConfirmYes key.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Button, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Button, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Button, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Button, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Button, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("Start", MethodType_Enum.Button, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Button, MethodVisibilityType_Enum.Public, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Writes a call to the grid's column show/hide routine only when the grid is a GridNode
		// with runtime selection enabled and has at least one hideable attribute, variable or SDT
		// variable. Other grid kinds, and grids with nothing to hide, produce no output.
		// NoInlining keeps this method out of JIT inlining, so it stays a separate frame in stack
		// traces.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
		{
			{
				// The is check runs first, so the as cast after it cannot yield null, and a
				// BaseGridNode of another type ends the condition early.
				if (baseGridNode is GridNode && (baseGridNode as GridNode).IsRunTimeSelectionEnabled())
				{
					IEnumerable<AttributeNode> attributesToHide;
					IEnumerable<VariableNode> varsToHide;
					IEnumerable<SDTVariableNode> sdtVarsToHide;
					(baseGridNode as GridNode).GetHideableColumns(out attributesToHide, out varsToHide, out sdtVarsToHide);
					// One non-empty collection is enough: with no attributes and no variables but
					// one SDT variable, the call is still emitted.
					if ((!(attributesToHide.IsEmpty())) || (!(varsToHide.IsEmpty())) || (!sdtVarsToHide.IsEmpty()))
					{
						// The format starts with a line break, so the Do statement begins on its
						// own line even when the builder's last text has no trailing newline. The
						// routine name is the grid's HideShowColumns property value, not a fixed
						// string.
						sb.AppendFormatLine("\r\nDo {0}", baseGridNode.GetPropertyValueStr("HideShowColumns"));
					}
				}
			}
		}
		// Emits a runtime If/Else that toggles the confirmation table. When the
		// ConfirmationRequired variable is True, the table is shown and the ConfirmationSubId
		// variable is hidden; otherwise the table is hidden. Nothing is written when the form has
		// no conditional confirm.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
		{
			if (HasConditionalConfirm())
			{
				sb.AppendFormatLine("\r\nIf &{0} = True", this.GetPropertyValueStr("ConfirmationRequired"));
				// Control names come from GetControlNamePropertyValueStr and take no ampersand,
				// whereas the variable names on the lines around it are prefixed with one.
				sb.AppendFormatLine("\r\n\t{0}.Visible = True", GetControlNamePropertyValueStr("TableConditionalConfirm"));
				sb.AppendFormatLine("\r\n\t&{0}.Visible = False", GetPropertyValueStr("ConfirmationSubId"));
				// The Else branch only hides the table, so the emitted code leaves the
				// ConfirmationSubId visibility unchanged in that case.
				sb.AppendLine("\r\nElse");
				sb.AppendFormatLine("\r\n\t{0}.Visible = False", GetControlNamePropertyValueStr("TableConditionalConfirm"));
				sb.AppendLine("\r\nEndIf");
			}
		}
		// Appends the Refresh-event initialization of every Combo descendant whose actions exist.
		// Combos without actions add nothing, and when no combo is found the builder is left
		// unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(StringBuilder sb)
		{
			// The .//Combo path selects Combo elements at any depth below this node, and foreach
			// casts each of them to ComboNode.
			foreach (ComboNode combo in SelectElements(".//Combo"))
			{
				{
					if (combo.ActionsExist())
					{
						// The combo passes an empty string as the third argument, where the action
						// initializers below pass null.
						sb.AppendLine(combo.Initialize("", Event_Type.Refresh, "", null));
					}
				}
			}
		}
		// Wraps the Entry-rule security check in emitted code, in this order: a new activity list
		// is assigned to the ActivityList variable, then the before-fragment, then the
		// authorization call with that list, then the after-fragment. When GetSecurityCode returns
		// false, none of this is written and its out values are ignored.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeCheckAllSecurity(StringBuilder sb)
		{
			{
				string beforeExec;
				string afterExec;
				int securityValue;
				// beforeExec and afterExec are inserted verbatim, each after a line break, so
				// their text decides what the generated code runs around the authorization call.
				if (GetSecurityCode("", eEventRules.Entry, out beforeExec, out afterExec, out securityValue))
				{
					// The assignment comes first, so in the emitted code the authorization call
					// receives a freshly created list rather than one carried over from earlier
					// statements.
					sb.AppendFormatLine("\r\n&{0} = new SELDAZOActivityList()", GetPropertyValueStr("ActivityList"));
					sb.AppendFormatLine("\r\n{0}", beforeExec);
					sb.AppendFormatLine("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetPropertyValueStr("ActivityList"));
					sb.AppendFormatLine("\r\n{0}", afterExec);
				}
			}
		}
		// Appends Start-event initialization for every Action descendant and then every Actions
		// descendant. All Action elements therefore precede all Actions elements in the output,
		// wherever they sit in the tree.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
		{
			// The foreach casts each selected element to IInitialize, so every element found under
			// these paths must implement it for the loop to proceed.
			foreach (IInitialize action in SelectElements(".//Action"))
			{
				// AppendLine adds a line terminator after each returned block, so consecutive
				// initializers do not run together.
				sb.AppendLine(action.Initialize("", Event_Type.Start, null, null));
			}
			foreach (IInitialize action in SelectElements(".//Actions"))
			{
				sb.AppendLine(action.Initialize("", Event_Type.Start, null, null));
			}
		}
		// Same as the Start method above but for the Refresh event, with the same selection paths
		// and the same Action-then-Actions order. Because of this, the two event bodies list the
		// actions in matching order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			foreach (IInitialize action in SelectElements(".//Action"))
			{
				sb.AppendLine(action.Initialize("", Event_Type.Refresh, null, null));
			}
			foreach (IInitialize action in SelectElements(".//Actions"))
			{
				sb.AppendLine(action.Initialize("", Event_Type.Refresh, null, null));
			}
		}
	}
}
