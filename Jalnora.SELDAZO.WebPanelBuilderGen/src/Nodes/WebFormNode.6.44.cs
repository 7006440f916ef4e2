/*
 * Emits fragments of generated event code for a web form designer node into a caller-supplied
 * StringBuilder: security checks, combo and action initialization, conditional-confirm visibility
 * and runtime column toggling. Each protected method only appends to the builder it is given. None
 * of them returns a value or holds state of its own, so the caller decides the order in which
 * fragments land in the event body. They read the node tree through path selectors and refer to
 * controls and variables by the string keys declared in the class attributes, through GetControl
 * and GetSELDAZOVariable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Pair = System.Collections.Generic.KeyValuePair<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,bool>;

using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Colored;
using Jalnora.Common.Framework.Help;
using Jalnora.Common.Framework.Options;
using Jalnora.Common.Collections.Generic;
using Jalnora.Common.Properties;
using Jalnora.Common.Collections.Trees;
using Jalnora.Common.Framework.Indexing;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects.Security;

using Jalnora.Common.Framework.IO;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys in these declarations are the strings the methods below pass to GetControl and
	// GetSELDAZOVariable, for example TableConditionalConfirm, ConfirmationRequired,
	// ConfirmationSubId and ActivityList, so a key renamed here has to be renamed in those
	// literals too.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HelpControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SeparatorControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_OpenPage'")]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "Start")]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "Refresh")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HelpControl, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[VariableDef("MultiRowCurrentIndex", "MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected)]
	[VariableDef("InCollection", "InCollection", VariableVisibilityType_Enum.Protected)]
	[VariableDef("GridStateKey", "GridStateKey", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt")]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window")]
	[VariableDef("GridStateFilterValue", "GridStateFilterValue", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ServerDateVariable", "ServerDateVariable", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridState", "GridState", VariableVisibilityType_Enum.Protected)]
	[VariableDef("ConfirmationRequired", "ConfirmationRequired", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ConfirmationSubId", "ConfirmationSubId", VariableVisibilityType_Enum.Protected)]
	[VariableDef("ActivityListItem", "ActivityListItem", VariableVisibilityType_Enum.Protected)]
	[VariableDef("ActivityList", "ActivityList", VariableVisibilityType_Enum.Protected)]
	[VariableDef("LineSeparatorControlsList", "LineSeparatorControlsList", VariableVisibilityType_Enum.Protected)]
	[VariableDef("LineSeparatorControlsListItem", "LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ContextualHelpControlsListItem", "ControlsListItem", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ConfirmMessage", "ConfirmMessage", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ContextualHelpControlsList", "ControlsList", VariableVisibilityType_Enum.Protected)]
	[VariableDef("CurrentColumn", "CurrentColumn", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("AttributeName", "AttributeName", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridColumns", "GridColumns", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("PopOverSelectedUrl", "PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("FoundColumn", "FoundColumn", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ColumnTitle", "ColumnTitle", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("SELDAZOFilterValuesSDTItem", "SELDAZOFilterValuesSDTItem_{InternalName}", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("MultipleFilterItem", "MultipleFilterItem_{InternalName}", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("SELDAZOFilterValuesSDT", "SELDAZOFilterValuesSDT_{InternalName}", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("SelectedByDefault", "GridColumnSelectedByDefault", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("GridColumn", "GridColumn", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ServerNowVariable", "ServerNowVariable", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("WizardItemInCollection", "WizardItemInCollection", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("WizardMainSDT", "WizardMainSDT", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("WizardData", "WizardData", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("StepCompleted", "WizardStepCompleted", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("PopOverControlsSDT", "PopOverControls", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("PopOverControlsSDTItem", "PopOverControlsItem", VariableVisibilityType_Enum.Hidden)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", "WizardItemIndex", VariableVisibilityType_Enum.Hidden)]	
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
		, IGetCommands
		, INodeGetDefaultValue
		, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty
		, ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// NoInlining keeps this method out of callers' bodies, so the runtime gives it its own
		// stack frame.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(System.Text.StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Only a GridNode with RuntimeColumnSelection switched on gets any output; any other
			// BaseGridNode, or a grid with the flag off, leaves the builder unchanged.
			if (baseGridNode is GridNode && ((GridNode)baseGridNode).RuntimeColumnSelection)
			{
				IEnumerable<AttributeNode> hiddenAttributes;
				IEnumerable<VariableNode> hiddenVariables;
				IEnumerable<SDTVariableNode> hiddenSDTVariables;
				((GridNode)baseGridNode).GetHideableColumns(out hiddenAttributes, out hiddenVariables, out hiddenSDTVariables);
				// One non-empty list is enough. A grid with no hideable attributes but one
				// hideable variable still gets the call, and it is emitted once, not once per
				// list.
				if (!hiddenAttributes.IsEmpty() || !hiddenVariables.IsEmpty() || !hiddenSDTVariables.IsEmpty())
				{
					// The call is written as a Do statement on its own new line, using whatever
					// GetUControlCall returns for "HideShowColumns" on this grid.
					sb.AppendFormat("\r\nDo {0}", baseGridNode.GetUControlCall("HideShowColumns"));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(System.Text.StringBuilder sb)
		{
			// Forms without a conditional confirm get nothing appended.
			if (this.HasConditionalConfirm())
			{
				// The emitted If reads the ConfirmationRequired variable at runtime; the variable
				// is written with the & prefix, while controls such as TableConditionalConfirm are
				// written without it.
				sb.AppendFormat("\r\nIf &{0} = True", this.GetSELDAZOVariable("ConfirmationRequired"));
				// In the true branch the confirm table is shown and the ConfirmationSubId variable
				// is hidden.
				sb.AppendFormat("\r\n\t{0}.Visible = True", this.GetControl("TableConditionalConfirm"));
				sb.AppendFormat("\r\n\t&{0}.Visible = False", this.GetSELDAZOVariable("ConfirmationSubId"));
				sb.Append("\r\nElse");
				// The table's Visible is set in both branches, so each time this code runs the
				// table ends up matching the flag instead of keeping its earlier state.
				sb.AppendFormat("\r\n\t{0}.Visible = False", this.GetControl("TableConditionalConfirm"));
				sb.Append("\r\nEndIf");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(System.Text.StringBuilder sb)
		{
			// The Cast throws InvalidCastException if any element matched by .//Combo is not a
			// ComboNode.
			foreach (ComboNode comboNode in this.SelectElements(".//Combo").Cast<ComboNode>())
			{
				// Combos inside a grid are skipped; only combos outside grids get their Refresh
				// initialization from this method.
				if (!comboNode.IsInsideGrid)
				{
					// Both string arguments are empty and the event is Refresh; whatever
					// Initialize returns is appended as is, with no separator added here.
					sb.Append(comboNode.Initialize(string.Empty, Event_Type.Refresh, string.Empty));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeCheckAllSecurity(System.Text.StringBuilder sb)
		{
			string beforeCheck;
			string afterCheck;
			int index;
			// GetSecurityCode gets an empty string and 1. When it returns false nothing is
			// appended at all, not even the creation of the activity list.
			bool hasCheck = this.GetSecurityCode(string.Empty, 1, out beforeCheck, out afterCheck, out index);
			if (hasCheck)
			{
				// A fresh list is assigned before the before-check code runs, so activities from
				// an earlier pass are not carried into this check.
				sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", this.GetSELDAZOVariable("ActivityList"));
				// The order is fixed: beforeCheck has to fill the list before
				// SELDAZOIsAuthorizedActivityList.Call reads it, and afterCheck comes after the
				// call so it can act on the result.
				sb.AppendFormat("\r\n{0}", beforeCheck);
				sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", this.GetSELDAZOVariable("ActivityList"));
				sb.AppendFormat("\r\n{0}", afterCheck);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStandaloneActionStartEventInitializationCode(System.Text.StringBuilder sb)
		{
			// All Action elements are initialized for Start before any Actions element, so in the
			// output single actions come before action groups; the foreach cast throws if a
			// matched element does not implement IInitialize.
			foreach (IInitialize actionNode in this.SelectElements(".//Action"))
			{
				// The fragment from Initialize is appended unchanged, so any line break has to
				// come from the fragment itself.
				sb.Append(actionNode.Initialize(string.Empty, Event_Type.Start));
			}
			foreach (IInitialize actionsNode in this.SelectElements(".//Actions"))
			{
				sb.Append(actionsNode.Initialize(string.Empty, Event_Type.Start));
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(System.Text.StringBuilder sb)
        {
            // Refresh counterpart of the Start method above, with the same order: every Action
            // element first, then every Actions element.
            foreach (IInitialize actionNode in this.SelectElements(".//Action"))
            {
                // Uses the two-argument Initialize overload, unlike combos, which pass a third
                // empty string.
                sb.Append(actionNode.Initialize(string.Empty, Event_Type.Refresh));
            }
            foreach (IInitialize actionNode in this.SelectElements(".//Actions"))
            {
                sb.Append(actionNode.Initialize(string.Empty, Event_Type.Refresh));
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(System.Text.StringBuilder sb)
		{
			// This is the reset that goes with the visibility code written by
			// CodeUpdateConditionalConfirmVariables; forms without a conditional confirm get
			// neither.
			if (this.HasConditionalConfirm())
			{
				// The flag is reset to False for every generator, so the emitted If in
				// CodeUpdateConditionalConfirmVariables starts in its Else branch until something
				// sets the flag.
				sb.AppendFormat("\r\n&{0} = False", this.GetSELDAZOVariable("ConfirmationRequired"));
				// For the Mobile generator only the flag is reset; the line that hides
				// ConfirmationSubId is not emitted.
				if (this.WebFormGenerator != WebFormGenerators_Enum.Mobile)
				{
					sb.AppendFormat("\r\n&{0}.Visible = False", this.GetSELDAZOVariable("ConfirmationSubId"));
				}
			}
		}
	}
}
