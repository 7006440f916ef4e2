/*
 * Writes form-language initialization statements (the &variable, If/EndIf and Do subroutine
 * syntax) into a caller-supplied StringBuilder for the start-up phase of a generated web form.
 * Each method walks a set of descendant design nodes (grids, attributes, variables,
 * multiple-selection nodes). It either writes statements itself or asks each node to append its
 * own initialization code. The grid methods take generated variable and subroutine names from node
 * properties such as CurrentPage, Reload and UpdatePagingControls, so the output can only
 * reference names those properties hold. Nothing is returned, and the order in which callers
 * invoke these methods fixes the order of the emitted statements.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.WebMobile;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Udm.Framework;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node under the name WebForm, with its caption taken from the Title property,
	// and declares the user controls, variables and event or code methods that generated forms can
	// refer to. In each declaration the first string is the logical key and a later string is the
	// generated name: for example, StepCompleted maps to WizardStepCompleted and
	// ContextualHelpControlsList maps to ControlsList. Three variable names carry an
	// {InternalName} placeholder in their generated name, unlike all the others.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[ControlDef("ContextHelpUserControl",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"ContextHelpUserControl", true)]

	[ControlDef("LineSeparatorUserControl",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"LineSeparatorUserControl", true)]

	[ControlDef("ConditionalConfirmDialog",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"K2BT_ConfirmDialog", true)]

	[ControlDef("PopOverWebComponent",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"PopOver_WC", true)]

	[ControlDef("ModalWindow",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"K2BT_ModalWindow", true)]

	[ControlDef("ModalWebComponent",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"K2BT_ModalWindowComponent", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("PopOverSection",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"PopOver_Section", true)]

	[ControlDef("PopOverUserControlName",
		ControlType_Enum.Button,
		ControlVisibilityType_Enum.UserControl,
		"PopOver_UC", true)]

	[VariableDef("ServerDateVariable",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ServerDateVariable", true)]

	[VariableDef("ServerNowVariable",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ServerNowVariable", true)]

	[VariableDef("WizardData",
		VariableVisibilityType_Enum.InMethodDefintion,
		"WizardData", true)]

	[VariableDef("GridStateFilterValue",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridStateFilterValue", true)]

	[VariableDef("TrnContextAtt",
		VariableVisibilityType_Enum.InMethodDefintion,
		"TrnContextAtt", false)]

	[VariableDef("GridStateKey",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridStateKey", true)]

	[VariableDef("GridState",
		VariableVisibilityType_Enum.WorkWithPanel,
		"GridState", true)]

	[VariableDef("SavedGridView",
		VariableVisibilityType_Enum.InMethodDefintion,
		"SavedGridView", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("WizardItemIndex",
		VariableVisibilityType_Enum.InMethodDefintion,
		"WizardItemIndex", true)]

	[VariableDef("StepCompleted",
		VariableVisibilityType_Enum.InMethodDefintion,
		"WizardStepCompleted", true)]

	[VariableDef("WizardMainSDT",
		VariableVisibilityType_Enum.InMethodDefintion,
		"WizardMainSDT", true)]

	[VariableDef("WizardItemInCollection",
		VariableVisibilityType_Enum.InMethodDefintion,
		"WizardItemInCollection", true)]

	[VariableDef("TrnContext",
		VariableVisibilityType_Enum.InMethodDefintion,
		"TrnContext", false)]

	[VariableDef("ConfirmMessage",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ConfirmMessage", true)]

	[VariableDef("ContextualHelpControlsList",
		VariableVisibilityType_Enum.WorkWithPanel,
		"ControlsList", true)]

	[VariableDef("ContextualHelpControlsListItem",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ControlsListItem", true)]

	[VariableDef("ConfirmationSubId",
		VariableVisibilityType_Enum.WorkWithPanel,
		"ConfirmationSubId", true)]

	[VariableDef("ActivityList",
		VariableVisibilityType_Enum.WorkWithPanel,
		"ActivityList", true)]

	[VariableDef("ActivityListItem",
		VariableVisibilityType_Enum.WorkWithPanel,
		"ActivityListItem", true)]

	[VariableDef("ConfirmationRequired",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ConfirmationRequired", true)]

	[VariableDef("InCollection",
		VariableVisibilityType_Enum.WorkWithPanel,
		"InCollection", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.InMethodDefintion, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InMethodDefintion, "Message", false)]

	[VariableDef("MultiRowCurrentIndex",
		VariableVisibilityType_Enum.WorkWithPanel,
		"MultiRowCurrentIndex", true)]

	[VariableDef("LineSeparatorControlsList",
		VariableVisibilityType_Enum.WorkWithPanel,
		"LineSeparatorControlsList", true)]

	[VariableDef("LineSeparatorControlsListItem",
		VariableVisibilityType_Enum.InMethodDefintion,
		"LineSeparatorControlsListItem", true)]

	[VariableDef("HttpRequest",
		VariableVisibilityType_Enum.InMethodDefintion,
		"HttpRequest", false)]

	[VariableDef("Guid")]

	[VariableDef("SELDAZOFilterValuesSDTItem",
		VariableVisibilityType_Enum.InMethodDefintion,
		"SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("MultipleFilterItem",
		VariableVisibilityType_Enum.InMethodDefintion,
		"MultipleFilterItem_{InternalName}", true)]

	[VariableDef("SELDAZOFilterValuesSDT",
		VariableVisibilityType_Enum.InMethodDefintion,
		"SELDAZOFilterValuesSDT_{InternalName}", true)]

	[VariableDef("SelectedByDefault",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridColumnSelectedByDefault", true)]

	[VariableDef("GridColumn",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridColumn", true)]

	[VariableDef("ModalWindowOrigin",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ModalWindowOrigin", true)]

	[MethodDef("Refresh",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"Refresh", false)]

	[MethodDef("RefreshPage",
	MethodType_Enum.Code,
	MethodVisibilityType_Enum.WorkWithPanelPrivateMethod,
	"'U_RefreshPage'", false)]

	[MethodDef("StartPage",
		MethodType_Enum.Code,
		MethodVisibilityType_Enum.WorkWithPanelPrivateMethod,
		"'U_StartPage'", false)]

	[MethodDef("UserWizardConfirm",
		MethodType_Enum.Code,
		MethodVisibilityType_Enum.WorkWithPanelPrivateMethod,
		"'U_WizardConfirm'", true)]

	[MethodDef("ConfirmYes",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"'ConfirmYes'", true)]

	[MethodDef("ConfirmNo",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"'ConfirmNo'", true)]

	[MethodDef("ConfirmDialogOK",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"K2BT_ConfirmDialog.OnOKClicked", true)]

	[MethodDef("ConfirmDialogCancel",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"K2BT_ConfirmDialog.OnCancelClicked", true)]

	[MethodDef("GlobalWizardConfirm",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Private,
		"GlobalEvents.SELDAZO_WizardConfirm", true)]

	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"GlobalEvents.K2BT_ModalConfirmed", true)]

	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"GlobalEvents.K2BT_ModalCancelled", true)]

	[MethodDef("OpenPage",
		MethodType_Enum.Code,
		MethodVisibilityType_Enum.WorkWithPanelPrivateMethod,
		"'U_OpenPage'", false)]

	[MethodDef("Start",
		MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"Start", false)]

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"K2BT_ModalWindow.OnClose", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"PopOver_UC.ActivateComponent", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public,
		"PopOver_UC.ClearComponent", true)]

	[VariableDef("ModalEventReturnValues",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ModalEventReturnValues", true)]

	[VariableDef("ModalEventProgramName",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ModalEventProgramName", true)]

	[VariableDef("GridConfiguration",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridConfiguration", true)]

	[VariableDef("CurrentColumn",
		VariableVisibilityType_Enum.InMethodDefintion,
		"CurrentColumn", true)]

	[VariableDef("GridColumns",
		VariableVisibilityType_Enum.InMethodDefintion,
		"GridColumns", true)]

	[VariableDef("PopOverSelectedUrl",
		VariableVisibilityType_Enum.InMethodDefintion,
		"PopOverSelectedUrl", true)]

	[VariableDef("FoundColumn",
		VariableVisibilityType_Enum.InMethodDefintion,
		"FoundColumn", true)]

	[VariableDef("AttributeName",
		VariableVisibilityType_Enum.InMethodDefintion,
		"AttributeName", true)]

	[VariableDef("Session")]
	[VariableDef("OutFile")]

	[VariableDef("ColumnTitle",
		VariableVisibilityType_Enum.InMethodDefintion,
		"ColumnTitle", true)]

	[VariableDef("PopOverControlsSDT",
		VariableVisibilityType_Enum.InMethodDefintion,
		"PopOverControls", true)]

	[VariableDef("PopOverControlsSDTItem",
		VariableVisibilityType_Enum.InMethodDefintion,
		"PopOverControlsItem", true)]


	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
		Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Writes one block of start-up statements per grid returned by SelectGrids, finishing each
		// grid's block before starting the next. Within a block the order is: default the page
		// number, the grid's own initialization code, the reload flag, standard action setup,
		// action visibility, and then the select-all checkbox header.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				// Defaults the page variable to 1 only when it is empty, so a page number already
				// set is kept. If CurrentPage holds PageNum, the emitted lines are If
				// &PageNum.IsEmpty(), &PageNum = 1 and EndIf.
				sb.AppendLine(string.Concat("If &", baseGridNode.GetPropertyValue("CurrentPage"), ".IsEmpty()"));
				sb.AppendLine(string.Concat("&", baseGridNode.GetPropertyValue("CurrentPage"), " = 1"));
				sb.AppendLine("EndIf");

				if (baseGridNode.HasInitializationCode)
				{
					baseGridNode.AppendInitializationCode(sb);
				}

				// Only SDT-based and base-table-less grids get their Reload flag forced to True;
				// grids with a base table are left untouched here.
				BaseGridNode.GridType_Enum gridType = baseGridNode.GridType; // Obtengo el tipo de Grilla

				if (gridType == BaseGridNode.GridType_Enum.SDT || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine(string.Concat("&", baseGridNode.GetPropertyValue("Reload"), " = True"));
				}

				if (baseGridNode.HasStandardActionsInitialization)
				{
					// Emits a Do call to the subroutine named by
					// StandardActionsInitializationSubroutine, written exactly as stored, so the
					// stored name must already be in the form a Do statement accepts.
					sb.AppendLine(string.Concat("Do ", baseGridNode.GetPropertyValueString("StandardActionsInitializationSubroutine")));
				}

				ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();

				// A non-empty actions child on an enabled grid takes precedence and refreshes its
				// panel actions through a single subroutine call, which skips the ActionsContainer
				// branch below. A disabled grid, or one with a missing or empty actions child,
				// falls through to that branch.
				if (actionsNode != null && actionsNode.Children.Count > 0 && !baseGridNode.IsDisabled)
				{
					sb.AppendLine(string.Format("Do {0}", baseGridNode.GetPropertyValueString("RefreshGridPanelActions")));
				}
				else if (baseGridNode.ActionsContainer != null)
				{
					// The container is cast to ActionsNode, and visibility updates are appended
					// only when at least one enabled standard action exists; a null or empty
					// sequence emits nothing. The enabled actions are fetched a second time for
					// the append call instead of reusing this sequence.
					IEnumerable<IWebFormAction> enumerable = ((ActionsNode)baseGridNode.ActionsContainer).GetEnabledStandardActions();
					bool flag = enumerable != null && Enumerable.Count<IWebFormAction>(enumerable) > 0;

					if (flag)
					{
						baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGridNode.ActionsContainer).GetEnabledStandardActions());
					}
				}

				// The select-all header is added only for enabled GridNode instances that allow
				// multiple selection; other BaseGridNode kinds never get it.
				if (baseGridNode is GridNode && baseGridNode.AllowsMultipleSelection && !baseGridNode.IsDisabled)
				{
					string itemSelected = (string)baseGridNode.GetPropertyValue("ItemSelected");

					sb.AppendLine(string.Concat("&", itemSelected, ".TitleFormat = 1"));
					// If ItemSelected holds Sel, this emits &Sel.Title = !'<input name="allbox"
					// type="checkbox" onClick="checkallgrid(event,' + !"'Sel'" +  !');" class=""
					// >'. The column title becomes an HTML checkbox whose click handler receives
					// the column variable name as a quoted string.
					sb.AppendLine(string.Concat(new string[] { "&", itemSelected, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", itemSelected, "'\" +  !');\" class=\"\" >'" }));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// Each descendant MultipleSelection node writes its own initialization code, in the
			// order SelectElements returns them; when none are found, nothing is written.
			foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
			{
				multipleSelectionNode.AppendInitializationCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The blank line separates attribute initialization from whatever the caller wrote
			// before, and it is written even when no Attribute nodes exist.
			sb.AppendLine();

			foreach (AttributeNode attributeNode in base.SelectElements<AttributeNode>(".//Attribute"))
			{
				attributeNode.AppendInitializationCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();

			// Every plain Variable node is initialized before any SDTVariable node, so all SDT
			// initialization code follows all scalar variable initialization in the output.
			foreach (VariableNode variableNode in base.SelectElements<VariableNode>(".//Variable"))
			{
				variableNode.AppendInitializationCode(sb);
			}

			foreach (SDTVariableNode sdtvariableNode in base.SelectElements<SDTVariableNode>(".//SDTVariable"))
			{
				sdtvariableNode.AppendInitializationCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Paging statements are emitted only for grids bound to a base table with paging
			// turned on; SDT grids and grids without a base table get nothing from this method.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.UsePaging)
			{
				// With infinite scrolling off, the load counter is reset to 0 and the next-page
				// flag to False before the paging subroutine runs. With it on, both variables keep
				// their current values.
				if (!baseGridNode.InfiniteScrolling)
				{
					sb.AppendLine(string.Concat("&", baseGridNode.GetPropertyValue("LoadCount"), "= 0"));
					sb.AppendLine(string.Concat("&", baseGridNode.GetPropertyValue("HasNextPage"), "= False"));
				}

				// The Do call is written with a leading line break and no trailing one, so the
				// next text the caller appends starts on the same output line.
				sb.AppendFormat("\r\nDo {0}", baseGridNode.GetPropertyValueString("UpdatePagingControls"));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// The type test also rejects null, so a grid without a multiple-selection node emits
			// nothing.
			if (baseGridNode.MultipleSelectionNode() is MultipleSelectionNode)
			{
				// Rebuilds the selected-items collection from its XML variable. If Items holds
				// SelItems and XMLItems holds SelItemsXml, the emitted line is
				// &SelItems.FromXml(&SelItemsXml).
				sb.AppendLine(string.Concat(new string[] { "&", (string)baseGridNode.MultipleSelectionNode().GetPropertyValue("Items"), ".FromXml(&", (string)baseGridNode.MultipleSelectionNode().GetPropertyValue("XMLItems"), ")" }));
			}
		}
	}
}
