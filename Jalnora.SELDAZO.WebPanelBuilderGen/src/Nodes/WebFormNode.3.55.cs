/*
 * Builds generated event source text for a web form by appending fragments to a caller-supplied
 * StringBuilder. Each method writes one concern: an authorization check, per-grid setup,
 * initialization for multiple-selection, attribute and variable nodes, paging-control updates and
 * restoring multi-selection items from XML. None of them returns text or tracks what was already
 * written, so the caller sets the order and decides how often each runs. They read shared node
 * state such as the activity, transaction and entity names, the selected generator and the
 * designer settings of the owning part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a name that this code looks up through GetControlName, GetMethodName or
	// GetVariableName with a visibility and a target name. Some target names, such as
	// K2BFilterValuesSDT_{InternalName}, contain an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false , CaptionProperties="Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.LocalOnly, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.LocalOnly, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.StandardControl, ControlVisibilityType_Enum.LocalOnly, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.LocalOnly, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicConstantParameter, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicConstantParameter, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.LocalWorking, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.LocalWorking, "InCollection", true)]
	[MethodDef("OpenPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicConstantParameter, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.LocalWorking, "GridState", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicConstantParameter, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicConstantParameter, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicConstantParameter, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicConstantParameter, "HttpRequest", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicConstantParameter, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.LocalWorking, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicConstantParameter, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.LocalWorking, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.LocalWorking, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.LocalWorking, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicConstantParameter, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.LocalWorking, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicConstantParameter, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicConstantParameter, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PublicConstantParameter, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicConstantParameter, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicConstantParameter, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PublicConstantParameter, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicConstantParameter, "ServerDateVariable", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicConstantParameter, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicConstantParameter, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicConstantParameter, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicConstantParameter, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicConstantParameter, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicConstantParameter, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicConstantParameter, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicConstantParameter, "WizardItemIndex", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicConstantParameter, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicConstantParameter, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicConstantParameter, "FoundColumn", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Custom, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Emits an If block that calls K2BNotAuthorized when K2BIsAuthorizedActivityName returns
		// False for this node's entity, transaction, standard activity type and activity name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void AppendMainObjectSecurityCode(StringBuilder sb)
		{
			// The check is skipped only when all three names are null or empty. If just one of
			// them is set, the block is still written, and the empty names become empty literals.
			if (string.IsNullOrEmpty(ActivityName) && string.IsNullOrEmpty(TransactionName) && string.IsNullOrEmpty(EntityName))
				return;

			// Entity, transaction and activity names are inserted between !" and " quotes.
			// StandardActivityType is written as the member after K2BStandardActivityType. Each
			// AppendLine ends its line, so the three lines form one If, call and EndIf sequence.
			sb.AppendLine("If (K2BIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");
			sb.AppendLine("K2BNotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", K2BStandardActivityType." + StandardActivityType + ", \"" + ActivityName + "\", &PgmName)");
			sb.AppendLine("EndIf");
		}

		// Writes setup lines for each grid returned by SelectGrids. Each line is prefixed with
		// CRLF rather than terminated by it, so the caller's text should end where a new line may
		// start.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The cast throws InvalidCastException if Part is not a FormDesignerPart. The settings
			// are read once, before the loop, and shared by every grid.
			WebPanelDesignerSettings designerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				// The back color line and the grid-settings lines are written only when
				// WebFormGenerator is Standard. The later steps run for every generator.
				if (WebFormGenerator == WebFormGenerators_Enum.Standard)
				{
					sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", gridNode.GetControlName("Grid"), (object)3));
					if (gridNode.HasGridSettings())
					{
						sb.Append("\r\n" + gridNode.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
						// The label caption is set only when the value caption is non-empty. It is
						// written as the label caption string joined to the value caption, which
						// is placed after a space inside a !" literal.
						if (!string.IsNullOrEmpty(designerSettings.GetStringValueCaption()))
							sb.Append("\r\n" + gridNode.GetControlName("GridSettingsLabel") + ".Caption = \"" + designerSettings.GetStringLblCaption() + "\" + !\" " + designerSettings.GetStringValueCaption() + "\"");
					}
				}

				// These three lines emit an If block that sets the grid's CurrentPage variable to
				// 1 when it is empty, so paging starts on the first page.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.GetVariableName("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", gridNode.GetVariableName("CurrentPage"));
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = gridNode.GetWebGridType();
				// Reload is set to True when the grid type is the enum's default value or
				// WithoutBaseTable.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					sb.AppendFormat("\r\n&{0} = True", gridNode.GetVariableName("Reload"));

				ActionsNode action = gridNode.GetChildByType<ActionsNode>();
				// RefreshGridPanelActions is called only when the grid has an Actions child with
				// at least one action element and is not a variable-size-in-browser grid.
				// Comparing through object means a plain reference null check.
				if ((object)action != null && action.SelectActionElements().Count > 0 && !gridNode.IsVariableSizeInBrowserGrid())
					sb.Append(string.Format("\r\nDo {0}", gridNode.GetMethodName("RefreshGridPanelActions")));

				// The multi-selection header below applies only to GridNode instances. Other
				// BaseGridNode kinds stop here.
				if (!(gridNode is GridNode))
					continue;

				bool hasMultirrow;
				bool hasMultiSelection;
				bool hasEditableMultirrow;
				// Of the three flags filled by HasMultirrow, only hasMultiSelection is used.
				gridNode.HasMultirrow(out hasMultirrow, out hasMultiSelection, out hasEditableMultirrow);
				if (!hasMultiSelection || gridNode.IsVariableSizeInBrowserGrid())
					continue;

				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.GetVariableName("ItemSelected"));
				// Both {0} slots receive the ItemSelected variable name, and {1} is string.Empty,
				// so the class attribute is empty. For a variable named ItemSelected_G1, the title
				// holds a checkbox whose onClick calls checkallgrid(event,'ItemSelected_G1').
				// TitleFormat is set to 1 on the line before.
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", gridNode.GetVariableName("ItemSelected"), string.Empty);
			}
		}

		// Visits every MultipleSelection element below this node, in the order SelectElements
		// yields them. A cast throws if a matched element is not a MultipleSelectionNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//MultipleSelection"))
				((MultipleSelectionNode)node).AppendInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// A line break is written before any attribute code, so the first fragment starts on a
			// fresh line even if there are no attributes.
			sb.AppendLine();
			foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//Attribute"))
				((AttributeNode)node).AppendInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			// All Variable nodes are written before all SDTVariable nodes. Within each group, the
			// code follows the order returned by SelectElements.
			foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//Variable"))
				((VariableNode)node).AppendInitializationCode(sb);
			foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//SDTVariable"))
				((SDTVariableNode)node).AppendInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Nothing is written unless the grid is of type WithBaseTable and has paging.
			if (baseGridNode.GetWebGridType() != BaseGridNode.GridType_Enum.WithBaseTable || !baseGridNode.HasPaging())
				return;

			// Without infinite scrolling, LoadCount is reset to 0 and HasNextPage to False before
			// the paging controls are updated. With infinite scrolling these counters are left as
			// they are. These lines end with a line break, while the Do line starts with one.
			if (!baseGridNode.HasInfiniteScrolling())
			{
				sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
				sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
			}
			sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// When the grid's multi-selection node is a MultipleSelectionNode, this emits a line
			// that loads its Items variable from its XMLItems variable. GetMultiSelectionGridNode
			// is called once for the test and once for each name.
			if (baseGridNode.GetMultiSelectionGridNode() is MultipleSelectionNode)
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", (object) baseGridNode.GetMultiSelectionGridNode().GetVariableName("Items"), (object) baseGridNode.GetMultiSelectionGridNode().GetVariableName("XMLItems"));
			return;
		}
    }
}
