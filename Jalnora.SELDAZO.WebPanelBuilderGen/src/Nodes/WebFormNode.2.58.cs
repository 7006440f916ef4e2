/*
 * Builds the text of the form's initialization and refresh event code by appending lines to a
 * caller-supplied StringBuilder. Lines either start with "\r\n" or are written with AppendLine, so
 * each method can add to what earlier calls wrote. Grid-level methods walk the grids from
 * SelectGrids or take one BaseGridNode, and emit statements for its paging, reload flag, panel
 * actions, selection checkbox and column hiding. Element-level methods find Attribute, Variable,
 * SDTVariable and MultipleSelection descendants by path and let each node append its own
 * initialization code.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Definitions;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using LanviRa.Resources;
using System;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Helpers;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list names the controls, methods and variables this node contributes, each
	// with a visibility and a generated name. Some generated names carry an {InternalName}
	// placeholder, and several method names are quoted user-event names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Default, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Default, "Start", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		INodeIsVisibleProperty,
		ILanviRaPreview,
 IHTMLFormProcessor, IDynamicVariablesGenerator
	{

		#region Code Generation

		// Emits one block per grid from SelectGrids. For grids whose type is not GridNode, the
		// block stops after the paging, reload and action steps. Only GridNode grids can get the
		// select-all checkbox title. The settings object is read once and used only for the
		// collapsed-filter label.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			WebPanelDesignerSettings settings = this.GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// Back color style and collapsed-filter setup are written only when
				// WebFormGenerator has the enum's default value. Other generators skip straight to
				// paging.
				if (WebFormGenerator == default(WebFormGenerators_Enum))
				{
					sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", gridNode.Grid, 3));

					if (gridNode.CollapsedFilter)
					{
						sb.Append("\r\n" + gridNode.GridSettingsContentOuterTable + ".Visible = False");

						// A caption is written only when an icon is configured. For label text
						// "Filters" and icon "i", the line reads: GridSettingsLabel.Caption =
						// "Filters" + !" i".
						if (!string.IsNullOrEmpty(settings.GridSettingsLabelIcon))
							sb.Append("\r\n" + gridNode.GridSettingsLabel + ".Caption = \"" + settings.GridSettingsLabelText + "\" + !\" " + settings.GridSettingsLabelIcon + "\"");
					}
				}

				// The current page is set to 1 only when it is empty. A page number that already
				// holds a value is kept. For CurrentPage named "Page", the output is "If
				// &Page.IsEmpty()", then a tab-indented "&Page = 1", then "EndIf".
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.CurrentPage);
				sb.AppendFormat("\r\n\t&{0} = 1", gridNode.CurrentPage);
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = gridNode.GridType;
				// The reload flag is forced to True for the default grid type and for
				// WithoutBaseTable grids. WithBaseTable grids get no reload line here.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					sb.AppendFormat("\r\n&{0} = True", gridNode.Reload);

				ActionsNode actionsNode = gridNode.GetChildByType<ActionsNode>();

				if (actionsNode != null)
				{
					// The refresh call is emitted only when the grid has at least one enabled
					// action and is not marked ExceptRefreshing. A grid without an ActionsNode
					// child gets nothing.
					if (actionsNode.GetSortedEnabledItems().Count() > 0 && !gridNode.ExceptRefreshing)
						sb.Append(string.Format("\r\nDo {0}", gridNode.RefreshGridPanelActions));
				}

				// Everything below applies only to GridNode instances.
				if (!(gridNode is GridNode))
					continue;

				bool multiRow;
				bool multipleSelection;
				bool multiRowEdit = false;
				// HasMultirrow fills all three flags, but only multipleSelection is read in this
				// method.
				gridNode.HasMultirrow(out multiRow, out multipleSelection, out multiRowEdit);

				if (multipleSelection && !gridNode.ExceptRefreshing)
				{
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.ItemSelected);
					// The format argument {0} appears twice. It names the title variable and is
					// also quoted inside the onClick call, so the checkbox script receives the
					// selection variable's name. {1} is string.Empty, giving class="". For
					// ItemSelected "Sel", the onClick part becomes checkallgrid(event,'Sel').
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", gridNode.ItemSelected, string.Empty);
				}
			}
		}

		// Every MultipleSelection descendant appends its own initialization code, in the order
		// SelectElements returns them. Cast throws InvalidCastException if a matched element is
		// not a MultipleSelectionNode. ToList gathers all nodes before any code is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			List<MultipleSelectionNode> multipleSelectionNodes = base.SelectElements(".//MultipleSelection").Cast<MultipleSelectionNode>().ToList();
			foreach (MultipleSelectionNode multipleSelectionNode in multipleSelectionNodes)
			{
				multipleSelectionNode.AppendInitializationCode(sb);
			}
		}

		// The leading AppendLine keeps the first attribute's code off the end of whatever the
		// builder already holds. The foreach with an explicit AttributeNode type casts each
		// matched element, so a matched element of another type throws.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();

			foreach (AttributeNode attribute in base.SelectElements(".//Attribute"))
			{
				attribute.AppendInitializationCode(sb);
			}
		}

		// Plain variables are written before SDT variables, so all Variable initializations
		// precede every SDTVariable one in the output. The explicit foreach types cast each
		// matched element.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();

			foreach (VariableNode variable in base.SelectElements(".//Variable"))
			{
				variable.AppendInitializationCode(sb);
			}

			foreach (SDTVariableNode sdtVariable in base.SelectElements(".//SDTVariable"))
			{
				sdtVariable.AppendInitializationCode(sb);
			}
		}

		// Writes nothing unless the grid is WithBaseTable and has paging. When total pages are not
		// counted, LoadCount and HasNextPage are reset first, before the paging subroutine is
		// called. Example: for variables LoadCount, HasNextPage and subroutine UpdPaging, the
		// output is "&LoadCount= 0", "&HasNextPage= False", then an empty line from the mixed
		// AppendLine and "\r\n" prefix, then "Do UpdPaging".
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.WithBaseTable)
				return;

			if (!baseGridNode.HasPaging)
				return;

			if (!baseGridNode.CountsTotalPages)
			{
				sb.AppendLine("&" + baseGridNode.LoadCount + "= 0");
				sb.AppendLine("&" + baseGridNode.HasNextPage + "= False");
			}
			
			sb.AppendFormat("\r\nDo {0}", baseGridNode.UpdatePagingControls);
		}

		// Only a MultiSelectFilter that is a MultipleSelectionNode produces output. The emitted
		// line loads the items collection from its XML variable, e.g. "&Items.FromXml(&XMLItems)".
		// Any other filter value, including null, writes nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.MultiSelectFilter is MultipleSelectionNode) {
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", ((MultipleSelectionNode)baseGridNode.MultiSelectFilter).Items, ((MultipleSelectionNode)baseGridNode.MultiSelectFilter).XMLItems);
			}
		}

		// The hide/show subroutine call is emitted only for GridNode grids with runtime column
		// selection on. The grid must also report at least one hideable attribute, variable or SDT
		// variable. If all three lists are empty, the call is omitted even when selection is
		// enabled.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (!(baseGridNode is GridNode))
				return;

			GridNode gridNode = baseGridNode as GridNode;

			if(gridNode.SettingsRuntimeSelection)
			{
				IEnumerable<AttributeNode> hideableAttributes;
				IEnumerable<VariableNode> hideableVariables;
				IEnumerable<SDTVariableNode> hideableSdtVariables;
				gridNode.GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSdtVariables);

				if (!hideableAttributes.IsEmpty() ||
				!hideableVariables.IsEmpty() ||
				!hideableSdtVariables.IsEmpty())
					sb.AppendFormat("\r\nDo {0}", baseGridNode.HideShowColumns);
			}
		}
		#endregion
	}
}
