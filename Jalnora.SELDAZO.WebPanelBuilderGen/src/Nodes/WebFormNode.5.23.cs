/*
 * Emits lines of generated event-language code into a caller-supplied StringBuilder for a web form
 * designer node. The code covers grid page and reload defaults, grid action refresh calls, a
 * select-all checkbox header, multiple-selection reload code, attribute and variable
 * initialization, and paging control updates. Each method walks descendant nodes, found by
 * SelectGrids or by a path query such as .//Variable. It either writes the lines itself or hands
 * the builder to the node's own Append method, so the output order follows the selection order.
 * Names of generated variables and subroutines come from each node's named properties through
 * GetProperty(...).Element; variable references are prefixed with &.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebFormNode

	/// <summary>
	/// Web Form Layout.
	/// </summary>
	[ControlDef("PopOverSection", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "ContextHelpUserControl", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NotSupported, "TrnContext", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.AllLevels, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.AllLevels, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.AllLevels, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.AllLevels, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.AllLevels, "'ConfirmNo'", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorUserControl", true)] //UserControl responsabile delle Linee Separatrici.
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.NotSupported, "Message", false)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotSupported, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AlwaysVisible, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysVisible, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AlwaysVisible, "InCollection", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AlwaysVisible, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NotSupported, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem",  VariableVisibilityType_Enum.NotSupported, "LineSeparatorControlsListItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_UC", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.NotSupported, "Window", false)]
	[ControlDef("ModalWindow", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NotSupported, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_WC", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotSupported, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysVisible, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotSupported, "ConfirmationRequired", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotSupported, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotSupported, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotSupported, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotSupported, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotSupported, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NotSupported, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NotSupported, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyInternal, "'U_StartPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NotSupported, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NotSupported, "ModalEventProgramName", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.OnEvent, "Start", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotSupported, "PopOverControls", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotSupported, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.NotSupported, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotSupported, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NotSupported, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotSupported, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NotSupported, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NotSupported, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotSupported, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotSupported, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NotSupported, "WizardStepCompleted", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AlwaysVisible, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NotSupported, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotSupported, "WizardItemIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotSupported, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AlwaysVisible, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NotSupported, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotSupported, "WizardData", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotSupported, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotSupported, "ServerDateVariable", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AlwaysVisible, "ActivityList", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotSupported, "ServerNowVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// Generates the code for the grids initialization
		/// </summary>
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			((FormDesignerPart)this.GetParentPart()).GetSettingsProperties<WebPanelDesignerSettings>();
			// One block of initialization lines is written per grid, in the order SelectGrids
			// returns them, so a form with no grids adds nothing to the builder.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// The page variable is set to 1 only when it is empty, so a page number it already
				// holds is kept. For example, if the CurrentPage element is Pg, the three lines
				// read If &Pg.IsEmpty(), then &Pg = 1, then EndIf.
				sb.AppendLine("If &" + grid.GetProperty("CurrentPage").Element + ".IsEmpty()");
				sb.AppendLine("&" + grid.GetProperty("CurrentPage").Element + " = 1");
				sb.AppendLine("EndIf");
				BaseGridNode.GridType_Enum gridType = grid.GridType;
				// Only the WithBaseTable and WithoutBaseTable grid types get their reload flag set
				// to True here; any other grid type gets no reload line.
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine("&" + grid.GetProperty("Reload").Element + " = True");
				}
				// The standard-actions setup is emitted as a Do call of the subroutine whose name
				// is stored in the grid's StandardActionsInitializationSubroutine property, and
				// only when the grid reports standard actions.
				if (grid.HasStandardActions)
				{
					sb.AppendLine("Do " + grid.GetProperty("StandardActionsInitializationSubroutine").Element);
				}
				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
				// The actions handling is split into two cases. When the grid has an actions child
				// with at least one entry and its selection is shown, only a Do of the
				// panel-actions refresh subroutine is written. Otherwise, if an actions child
				// still exists (empty, or with selection hidden), only the region visibility
				// update calls are appended.
				if (actionsNode != null && actionsNode.Children.Count > 0 && !grid.IsSelectionHidden)
				{
					sb.AppendLine(string.Format("Do {0}", grid.GetProperty("RefreshGridPanelActions").Element));
				}
				else if (grid.FirstOrDefaultChildByType<ActionsNode>() != null)
				{
					// The enabled standard actions are read from the first actions child. A null
					// or empty result writes nothing, and the list passed on comes from a fresh
					// second call to GetEnabledStandardActions.
					IEnumerable<IWebFormAction> gridActions = ((ActionsNode)grid.FirstOrDefaultChildByType<ActionsNode>()).GetEnabledStandardActions();
					if (gridActions != null && gridActions.Count() > 0)
						grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)grid.FirstOrDefaultChildByType<ActionsNode>()).GetEnabledStandardActions());
				}
				//Grid Selection
				if (grid is GridNode && grid.HasSelection && !grid.IsSelectionHidden)
				{
					// The select-all header is written only for GridNode instances that have
					// selection enabled and not hidden; other BaseGridNode kinds are skipped. The
					// ItemSelected element is the name of the selection column variable.
					string itemSelected = (string)grid.GetProperty("ItemSelected").Element;
					// TitleFormat is set to 1 before the title is assigned, so the title holds raw
					// HTML for the checkbox.
					sb.AppendLine("&" + itemSelected + ".TitleFormat = 1");
					// The title is built from concatenated generated-language string pieces so the
					// checkbox's onClick receives the column name in single quotes. For example,
					// with ItemSelected = Sel the generated handler text is
					// checkallgrid(event,'Sel');.
					sb.AppendLine("&" + itemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + itemSelected + "'\" +  !');\" class=\"\" >'");
				}
			}
		}

		/// <summary>
		/// Generates the code for the multiple selection initialization
		/// </summary>
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// Every MultipleSelection descendant adds its own reload code. With none present, the
			// builder is left unchanged.
			foreach (MultipleSelectionNode multipleSelectionNode in SelectElements(".//MultipleSelection"))
			{
				// Writing is delegated to the static SetCodeOnSubroutineMakeReload, which receives
				// both the node and the shared builder.
				MultipleSelectionNode.SetCodeOnSubroutineMakeReload(multipleSelectionNode, sb);
			}
		}

		/// <summary>
		/// Generates the code for the attributes initialization
		/// </summary>
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The defined-attribute cache of this node is cleared before any attribute writes its
			// initialization, so entries left from an earlier generation pass are not reused.
			this.CleanDefinedAttributeCache();
			foreach (AttributeNode node in SelectElements(".//Attribute"))
			{
				// Each attribute node appends its own initialization lines directly to the shared
				// builder, in document order.
				node.AppendGenerateInitializeCode(sb);
			}
		}

		/// <summary>
		/// Generates the code for the variable and SDT initialization
		/// </summary>
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// The defined-variable cache is cleared first, for the same reason as in attribute
			// initialization, before any variable writes code.
			this.CleanDefinedVariableCache();
			// Plain variables are processed in a full pass before SDT variables, so every Variable
			// initialization line comes ahead of every SDTVariable line in the output.
			foreach (VariableNode var in SelectElements(".//Variable"))
			{
				var.AppendGenerateInitializeCode(sb);
			}
			// SDT variables are selected by their own path, so a node matched only as SDTVariable
			// is initialized here and not in the loop above.
			foreach (SDTVariableNode sdt in SelectElements(".//SDTVariable"))
			{
				sdt.AppendGenerateInitializeCode(sb);
			}
		}

		/// <summary>
		/// Generates the code that updates the paging controls of a grid
		/// </summary>
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			// Paging code is produced only for grids of type WithBaseTable that have paging; any
			// other grid passed in leaves the builder unchanged.
			if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging)
			{
				// When the paging-enabled property is false, the load count is forced to 0 and the
				// next-page flag to False before the update subroutine runs. The paging controls
				// are therefore updated from those reset values.
				if (!baseGridNode.GetProperty(GridNode.PROP_PAGING_ISENABLED).GetValue<bool>())
				{
					sb.AppendLine("&" + baseGridNode.GetProperty("LoadCount").Element + "= 0");
					sb.AppendLine("&" + baseGridNode.GetProperty("HasNextPage").Element + "= False");
				}
				// The Do line is written with a leading line break instead of a trailing one, so
				// it starts on a new line and is not itself terminated. The subroutine name comes
				// from the grid's UpdatePagingControls property.
				sb.AppendFormat("\r\nDo {0}", baseGridNode.GetProperty("UpdatePagingControls").Element);
			}
		}
	}

	#endregion
}
