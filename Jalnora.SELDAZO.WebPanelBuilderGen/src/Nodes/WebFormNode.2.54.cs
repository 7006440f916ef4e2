/*
 * Builds generated event-code text for a web form designer node by appending statements to a
 * caller-owned StringBuilder. The class attributes register the variables, controls and methods
 * the generator declares for the form. The helpers in this part walk descendant nodes: grids
 * through SelectGrids, and other elements through path queries such as ".//Attribute". For each
 * node they read the node's generated names with GetPropertyValue or the node indexer and write
 * statements such as assignments, "Do" calls and If/EndIf blocks. Most emitted statements start
 * with a CR LF instead of ending with one, so each new statement begins on its own line wherever
 * the caller appends it. The builder and the node tree are the only state the helpers use, so the
 * order in which the caller invokes them is the order of the emitted statements.
 */
using System;
using System.Text;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Builders;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections.Framework;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Properties;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.UI;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.UI;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common;
using Artech.Common.Helpers.StringMaskLibrary;
using Artech.Common.Helpers.Languages;
using Jalnora.SELDAZO.ObjectDesigner.Commands.EventHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Import;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.LayoutManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.BuildBootstrap;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Themes;
using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
using Interop = Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef maps a key used by the node to the name that
	// appears in generated code. Names containing "{InternalName}", such as
	// "MultipleFilterItem_{InternalName}", carry a placeholder in the template. Method names in
	// single quotes, such as "'U_StartPage'", are user-event names, while unquoted ones such as
	// "Start" or "PopOver_UC.ActivateComponent" name events or control events directly.
	[
	Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false),
	Generator.VariableDef("Message", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "Message", false),
	Generator.VariableDef("TrnContext", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "TrnContext", false),
	Generator.VariableDef("Window", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "Window", false),
	Generator.VariableDef("MultiRowCurrentIndex", Generator.VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true),
	Generator.VariableDef("InCollection", Generator.VariableVisibilityType_Enum.Always, "InCollection", true),
	Generator.VariableDef("GridStateFilterValue", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "GridStateFilterValue", true),
	Generator.VariableDef("ServerDateVariable", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ServerDateVariable", true),
	Generator.VariableDef("GridState", Generator.VariableVisibilityType_Enum.Always, "GridState", true),
	Generator.VariableDef("TrnContextAtt", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "TrnContextAtt", false),
	Generator.VariableDef("GridStateKey", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "GridStateKey", true),
	Generator.VariableDef("HttpRequest", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "HttpRequest", false),
	Generator.VariableDef("ConfirmationRequired", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmationRequired", true),
	Generator.VariableDef("ConfirmationSubId", Generator.VariableVisibilityType_Enum.Always, "ConfirmationSubId", true),
	Generator.VariableDef("ActivityListItem", Generator.VariableVisibilityType_Enum.Always, "ActivityListItem", true),
	Generator.VariableDef("ActivityList", Generator.VariableVisibilityType_Enum.Always, "ActivityList", true),
	Generator.VariableDef("LineSeparatorControlsList", Generator.VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true),
	Generator.VariableDef("LineSeparatorControlsListItem", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "LineSeparatorControlsListItem", true),
	Generator.VariableDef("ContextualHelpControlsListItem", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ControlsListItem", true),
	Generator.VariableDef("ConfirmMessage", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ConfirmMessage", true),
	Generator.VariableDef("ContextualHelpControlsList", Generator.VariableVisibilityType_Enum.Always, "ControlsList", true),
	Generator.VariableDef("CurrentColumn", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "CurrentColumn", true),
	Generator.VariableDef("AttributeName", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "AttributeName", true),
	Generator.VariableDef("GridColumns", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "GridColumns", true),
	Generator.VariableDef("PopOverSelectedUrl", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "PopOverSelectedUrl", true),
	Generator.VariableDef("FoundColumn", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "FoundColumn", true),
	Generator.VariableDef("ColumnTitle", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ColumnTitle", true),
	Generator.VariableDef("SELDAZOFilterValuesSDTItem", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "SELDAZOFilterValuesSDTItem_{InternalName}", true),
	Generator.VariableDef("MultipleFilterItem", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "MultipleFilterItem_{InternalName}", true),
	Generator.VariableDef("SELDAZOFilterValuesSDT", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "SELDAZOFilterValuesSDT_{InternalName}", true),
	Generator.VariableDef("SelectedByDefault", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "GridColumnSelectedByDefault", true),
	Generator.VariableDef("GridColumn", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "GridColumn", true),
	Generator.VariableDef("ServerNowVariable", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "ServerNowVariable", true),
	Generator.VariableDef("WizardItemInCollection", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "WizardItemInCollection", true),
	Generator.VariableDef("WizardMainSDT", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "WizardMainSDT", true),
	Generator.VariableDef("WizardData", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "WizardData", true),
	Generator.VariableDef("StepCompleted", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "WizardStepCompleted", true),
	Generator.VariableDef("PopOverControlsSDT", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "PopOverControls", true),
	Generator.VariableDef("PopOverControlsSDTItem", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "PopOverControlsItem", true),
	Generator.VariableDef("ActivityLogProperty"),
	Generator.VariableDef("WizardItemIndex", Generator.VariableVisibilityType_Enum.AlwaysGenerate, "WizardItemIndex", true), 
	Generator.VariableDef("ActivityLogProperties"),
	Generator.ControlDef("ButtonConfirmYes", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "I_ButtonConfirmYes", true),
	Generator.ControlDef("ButtonConfirmNo", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "I_ButtonConfirmNo", true),
	Generator.ControlDef("LineSeparatorUserControl", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "LineSeparatorUserControl", true),
	Generator.ControlDef("ContextHelpUserControl", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "ContextHelpUserControl", true),
	Generator.ControlDef("TableConditionalConfirm", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "TableConditionalConfirm", true),
	Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "Table_LineSeparator_ContextHelp_Container", true),
	Generator.ControlDef("Section_CondConf_Dialog", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "Section_CondConf_Dialog", true),
	Generator.ControlDef("Section_CondConf_DialogInner", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "Section_CondConf_Dialog_Inner", true),
	Generator.ControlDef("Confirm_Hidden_ActionsTable", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "Confirm_Hidden_ActionsTable", true),
	Generator.ControlDef("PopOverUserControlName", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "PopOver_UC", true),
	Generator.ControlDef("PopOverWebComponent", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "PopOver_WC", true),
	Generator.ControlDef("PopOverSection", Generator.ControlType_Enum.DeclareInCode, Generator.ControlVisibilityType_Enum.DefineInCode, "PopOver_Section", true),
	
	Generator.MethodDef("StartPage", Generator.MethodType_Enum.UserMethod, Generator.MethodVisibilityType_Enum.GenerateCall, "'U_StartPage'", false), 
	Generator.MethodDef("RefreshPage", Generator.MethodType_Enum.UserMethod, Generator.MethodVisibilityType_Enum.GenerateCall, "'U_RefreshPage'", false), 
	Generator.MethodDef("OpenPage", Generator.MethodType_Enum.UserMethod, Generator.MethodVisibilityType_Enum.GenerateCall, "'U_OpenPage'", false), 
	Generator.MethodDef("Start", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.Always, "Start", false), 
	Generator.MethodDef("Refresh", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.Always, "Refresh", false),
	Generator.MethodDef("UserWizardConfirm", Generator.MethodType_Enum.UserMethod, Generator.MethodVisibilityType_Enum.GenerateCall, "'U_WizardConfirm'", true),   
	Generator.MethodDef("PopOverActivateComponent", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.Always, "PopOver_UC.ActivateComponent", true),
	Generator.MethodDef("GlobalWizardConfirm", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.AlwaysGenerate, "GlobalEvents.SELDAZO_WizardConfirm", true),
	Generator.MethodDef("ConfirmNo", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.AlwaysGenerate, "'ConfirmNo'", true),
	Generator.MethodDef("ConfirmYes", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.AlwaysGenerate, "'ConfirmYes'", true),
	Generator.MethodDef("PopOverClearComponent", Generator.MethodType_Enum.SubMethod, Generator.MethodVisibilityType_Enum.Always, "PopOver_UC.ClearComponent", true)
	]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region CodeGridsInitialization - Generate the initialization code for all grids
		// Emits per-grid start-up code in a fixed order for each grid: styling and the paging
		// caption, the current-page default, the reload flag, the panel-actions refresh and, for
		// GridNode instances only, the multi-select header checkbox. The per-grid blocks follow
		// the order in which SelectGrids returns the grids.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			Settings.WebPanelDesignerSettings gridSettings = null;
			// The settings are read once before the loop. They are only dereferenced inside the
			// paged branch of the default-generator case.
			gridSettings = this.GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode baseGridNode in this.SelectGrids())
			{
				// Styling and paging-caption code is produced only when WebFormGenerator holds the
				// enum's default (zero) value. Every other generator skips straight to the
				// current-page default.
				if (this.WebFormGenerator == default(WebFormGenerators_Enum))
				{
					// The grid's generated control name is substituted in, so a grid named "Grid1"
					// yields "Grid1.BackColorStyle = 3".
					sb.Append(String.Format("\r\n{0}.BackColorStyle = {1}", baseGridNode.GetPropertyValue<string>("Grid"), 3));
					if (baseGridNode.IsPaged)
					{
						// For paged grids the settings content outer table starts hidden.
						sb.Append(String.Concat("\r\n", baseGridNode.GetPropertyValue<string>("GridSettingsContentOuterTable"), ".Visible = False"));
						// The caption is written only when PagedGrid_PageText is non-empty, but it
						// also embeds PagedGrid_Legend. For example, a legend "Page" and page text
						// "of" produce `.Caption = "Page" + !" of"`.
						if (!String.IsNullOrEmpty(gridSettings.PagedGrid_PageText))
						{
							sb.Append(String.Concat("\r\n",
								baseGridNode.GetPropertyValue<string>("GridSettingsLabel"),
								".Caption = \"", gridSettings.PagedGrid_Legend,
								"\" + !\" ", gridSettings.PagedGrid_PageText, "\""));
						}
					}
				}
				// These three lines guard the page variable: if it is empty when the page starts,
				// it is set to 1, and an existing value is left unchanged.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetPropertyValue<string>("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetPropertyValue<string>("CurrentPage"));
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = baseGridNode.GridTypeEnum;
				// The reload flag is set only for the default grid type and for WithoutBaseTable
				// grids. WithBaseTable grids get no reload assignment here.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetPropertyValue<string>("Reload"));
				}

				// Only the first ActionsNode child is examined. The panel-actions refresh
				// subroutine is called only when that node has at least one child and the grid is
				// not free-style.
				ActionsNode firstChild = baseGridNode.GetChildByType<ActionsNode>();
				if (firstChild != null && firstChild.ChildNodes.Count() > 0 && !baseGridNode.IsFreeStyle)
				{
					sb.AppendFormat("\r\nDo {0}", baseGridNode["RefreshGridPanelActions"]);
				}

				// Everything after this point applies only to GridNode instances. Other
				// BaseGridNode subclasses end their block here.
				if (!(baseGridNode is GridNode))
				{
					continue;
				}
				bool isHtml;
				bool isMultiSelectable;
				bool isPaginated;
				// HasMultirrow fills all three flags, but only isMultiSelectable affects the
				// output here.
				baseGridNode.HasMultirrow(out isHtml, out isMultiSelectable, out isPaginated);
				if (isMultiSelectable && !baseGridNode.IsFreeStyle)
				{
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetPropertyValue<string>("ItemSelected"));
					// In the format string, {0} is the item-selected variable name, which is
					// quoted into the checkallgrid call, and {1} is filled with an empty class.
					// For an item variable "Sel", the result is `&Sel.Title = !'<input ...
					// onClick="checkallgrid(event,' + !"'Sel'" +  !');" class="" >'`. Setting
					// TitleFormat to 1 on the previous line comes first, so the title is written
					// with that format.
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetPropertyValue<string>("ItemSelected"), string.Empty);
				}
			}
		}
		#endregion

		#region AppendMultipleSelectionInitializationCode - Generate the initialization code for Multiple selection nodes

		// Runs the two-argument overload once for each MultipleSelection descendant, in document
		// order, all writing into the same builder.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode multipleSelectionNode in this.SelectElements(".//MultipleSelection"))
			{
				AppendMultipleSelectionInitializationCode(multipleSelectionNode, sb);
			}
		}
		#endregion

		#region CodeAttributesInitialization - Generate the attributes initialization from the model
		// Starts with a blank line and then lets SetAttributeInitialization emit the code for each
		// Attribute descendant. The foreach casts every selected element to AttributeNode, so the
		// ".//Attribute" query must only return AttributeNode instances.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (AttributeNode attribute in this.SelectElements(".//Attribute"))
			{
				SetAttributeInitialization(attribute, sb);
			}
		}
		#endregion

		#region CodeVariablesInitialization - Generate the variables initialization from the model
		// All plain Variable descendants are written first, then all SDTVariable descendants. The
		// order of the two loops therefore decides the order of the emitted initializations. Each
		// loop casts the selected elements to its own node type, and both pass them to
		// SetVariableInitialization.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				SetVariableInitialization(variable, sb);
			}
			foreach (SDTVariableNode variable in this.SelectElements(".//SDTVariable"))
			{
				SetVariableInitialization(variable, sb);
			}
		}
		#endregion

		#region CodeUpdatePagingControls - Generate code for save paging controls for each grid
		// Produces code only for WithBaseTable grids for which ClearControlsOnEmptyData returns
		// true. For any other grid nothing is appended.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridTypeEnum == BaseGridNode.GridType_Enum.WithBaseTable && ClearControlsOnEmptyData(baseGridNode))
			{
				// When the paging controls are not visible, the load count is zeroed and the
				// has-next-page flag is cleared before the update subroutine runs. As a result,
				// that subroutine always sees reset values for such grids. The assignment text has
				// no space before "=", for example "&LoadCount= 0".
				if (!PagingControlsVisible(baseGridNode))
				{
					SetPropertyValue(sb, "&" + baseGridNode.GetPropertyValue<string>("LoadCount") + "= 0");
					SetPropertyValue(sb, "&" + baseGridNode.GetPropertyValue<string>("HasNextPage") + "= False");
				}
				// The subroutine name comes from the grid's "UpdatePagingControls" entry through
				// the node indexer, and the call is emitted on both the visible and hidden paths.
				sb.AppendFormat("\r\nDo {0}", baseGridNode["UpdatePagingControls"]);
			}
		}
		#endregion

		#region CodeUpdateMultipleSelectionVariables - Generate code for save element indexes from multiple selection controls
		// Restores the multiple-selection item collection from its XML variable. The `as` cast
		// means that a null result, or one that is not a MultipleSelectionNode, emits nothing.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			MultipleSelectionNode multiSelectionGrid = baseGridNode.GetMultipleSelectionGrid() as MultipleSelectionNode;
			if (multiSelectionGrid != null)
			{
				// With Items "SelItems" and XMLItems "SelItemsXml", this writes
				// "&SelItems.FromXml(&SelItemsXml)".
				sb.AppendFormat("\r\n&{0}.FromXml(&{1})", multiSelectionGrid.GetPropertyValue<string>("Items"), multiSelectionGrid.GetPropertyValue<string>("XMLItems"));
			}
		}
		#endregion

	}
}
