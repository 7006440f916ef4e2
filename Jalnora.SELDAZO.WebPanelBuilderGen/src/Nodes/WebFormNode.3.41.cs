/*
 * Builds generated web-panel source text in StringBuilder buffers. The class attributes register
 * the methods, controls and variables the generated object uses. The methods here emit an
 * authorization guard, per-grid startup code, and per-element initialization found by descendant
 * queries. The guard's two halves share the HasSecurity test and must be called around the guarded
 * body: the first opens an If/Else block and the second closes it with EndIf. The grid code reads
 * designer settings once and then emits statements for each grid in turn, based on its generator,
 * grid type, actions and selection mode.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Collections;
using System;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

#pragma warning disable CS0108
#pragma warning disable CS0114
#pragma warning disable CS168

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef attribute pairs a logical key with the name
	// written into the generated object. Entries such as SELDAZOFilterValuesSDT_{InternalName}
	// carry an {InternalName} placeholder in the generated name rather than a fixed name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Remote, Common.CodeParseHelper.MethodVisibilityType_Enum.ExplicitMethod, "PopOver_UC.ClearComponent")]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Remote, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Remote, Common.CodeParseHelper.MethodVisibilityType_Enum.ExplicitMethod, "PopOver_UC.ActivateComponent")]
	[ControlDef("Section_CondConf_DialogInner", ObjectDesigner.Generator.ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ObjectDesigner.Generator.ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ObjectDesigner.Generator.ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ObjectDesigner.Generator.ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ObjectDesigner.Generator.ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ObjectDesigner.Generator.ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ObjectDesigner.Generator.ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ObjectDesigner.Generator.ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ObjectDesigner.Generator.ControlType_Enum.Section, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ObjectDesigner.Generator.ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Remote, Common.CodeParseHelper.MethodVisibilityType_Enum.ExplicitMethod, "Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Remote, Common.CodeParseHelper.MethodVisibilityType_Enum.ExplicitMethod, "Start", false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Remote, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
	[MethodDefAttribute("StartPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Remote, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateDeprecatedMultirowLogic()
        {
            // This is true when the deprecated flag is set, or whenever HasSmoothUX() is false,
            // even with the flag off. For example, flag false with no smooth UX still returns
            // true; the only false case is flag false with smooth UX present.
            return UseDeprecatedMultirowLogic || !HasSmoothUX();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected bool HasSecurity()
		{
			// Any one of the three names being non-empty turns security on. Null and "" are
			// treated alike, so all three must be null or empty for the guard to be skipped.
			return !string.IsNullOrEmpty(EntityName) || !string.IsNullOrEmpty(TransactionName) || !string.IsNullOrEmpty(ActivityName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			// This leaves an If block open after Else, so the caller must emit the guarded body
			// and then AppendEndObjectSecurityCode. Both methods re-evaluate HasSecurity, so the
			// names must not change between the two calls or the generated If/EndIf will not
			// balance.
			if (HasSecurity())
			{
				// The generated test compares the authorization result to False, so the logging
				// and not-authorized lines before Else run only when access is denied. The names
				// are concatenated into the output as they stand.
				sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
				// s is an expression calling the procedure from GetAuthorizationProcedureName with
				// the same arguments as the test above. It is not appended here; it is only handed
				// to AppendActivityLogCode together with the activity-log settings.
				string s = GetAuthorizationProcedureName() + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetObjectName(), s, sb);
				sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", \"" + ActivityName + "\", &PgmName)");
				sb.AppendLine("Else");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
				sb.AppendLine("EndIf");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings are read once for all grids. The cast requires Part to be a
			// FormDesignerPart; any other part type throws InvalidCastException here.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode node in SelectGrids())
			{
				// Only the Vanilla generator gets the back-color line and the hidden-settings
				// handling; the remaining steps run for every grid.
				if (WebFormGenerator == WebFormGenerators_Enum.Vanilla)
				{
					sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", node.Control("Grid"), 3);
					if (node.IsSetGridHidden())
					{
						sb.Append("\r\n" + node.Control("GridSettingsContentOuterTable") + ".Visible = False");
						// The caption is only rewritten when a description exists; it joins the
						// title and the description as two literals. For example, title Settings
						// and description Pick columns emit Caption = "Settings" + !" Pick
						// columns", with the space inside the second literal.
						if (!string.IsNullOrEmpty(settings.GridSettingsDescription))
						{
							sb.Append("\r\n" + node.Control("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsTitle + "\" + !\" " + settings.GridSettingsDescription + "\"");
						}
					}
				}
				// This emits a guard so a page number already held keeps its value, and an empty
				// one starts at page 1.
				sb.Append(string.Format("\r\nIf &{0}.IsEmpty()", node.Variable("CurrentPage")));
				sb.Append(string.Format("\r\n\t&{0} = 1", node.Variable("CurrentPage")));
				sb.Append("\r\nEndIf");
				BaseGridNode.GridType_Enum gridType = node.GridType;
				// Only these two grid types get the reload flag set to True; other grid types are
				// left without it.
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.Append(string.Format("\r\n&{0} = True", node.Variable("Reload")));
				}
				if (node.RequiresStandardActionsInitialization())
				{
					// The blank line ends the previous "\r\n"-prefixed fragment, so the Do
					// statement starts on its own line.
					sb.AppendLine();
					sb.AppendLine("Do " + node.Method("StandardActionsInitializationSubroutine"));
				}
				ActionsNode standardActions = node.GetChildByType<ActionsNode>();
				// The refresh subroutine is used only when the grid has an ActionsNode child with
				// at least one action and is not a simple grid. The else branch below is taken
				// otherwise, including when such actions exist but the grid is simple.
				if (standardActions != null && standardActions.Actions.Count > 0 && !node.IsSimpleGrid())
				{
					sb.Append(string.Format("\r\nDo {0}", node.Method("RefreshGridPanelActions")));
				}
				else if (node.ActionsNode != null)
				{
					IEnumerable<IWebFormAction> webFormActions = node.ActionsNode.GetStandardActions();
					// The ?. makes the comparison false when GetStandardActions returns null, so
					// null and empty both skip the region visibility update. The actions are
					// fetched a second time for the call.
					if (webFormActions?.Count() > 0)
						node.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, node.ActionsNode.GetStandardActions());
				}
				// The GridNode check excludes every other BaseGridNode subclass, so those never
				// get the select-all header even when they allow multiple selection.
				if (node is GridNode && node.AllowsMultipleSelection() && !node.IsSimpleGrid())
				{
					sb.Append(string.Format("\r\n&{0}.TitleFormat = 1", node.Variable("ItemSelected")));
					// string.Format puts the ItemSelected variable name into {0} twice: as the
					// target of the property assignment and, quoted, as the checkallgrid argument.
					// {1}, the class attribute, is always an empty string. A variable named Sel_G1
					// would emit onClick="checkallgrid(event,'Sel_G1');".
					sb.Append(string.Format("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", node.Variable("ItemSelected"), string.Empty));
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // Each MultipleSelection descendant writes its own initialization in the order the
            // query returns them. The foreach cast throws if a matched element is not a
            // MultipleSelectionNode.
            foreach (MultipleSelectionNode node in SelectElements(".//MultipleSelection"))
            {
                node.GenerateAttributeInitialization(sb);
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The leading line break stops the first attribute's output from joining whatever text
			// the buffer already ends with.
			sb.AppendLine();

			// Every Attribute descendant at any depth is initialized, each by its own node's code,
			// in the order the query returns them.
			foreach (AttributeNode node in SelectElements(".//Attribute"))
			{
				node.GenerateAttributeInitialization(sb);
			}
		}
	}
}
