/*
 * Builds the initialization part of a web form's generated event code by appending lines of that
 * code to a caller-supplied StringBuilder. The grid step walks each grid from SelectGrids and
 * writes its paging default, reload flag, action setup calls and, where it applies, a select-all
 * header checkbox. The other methods search the node tree for MultipleSelection, Attribute,
 * Variable and SDTVariable elements and hand the same StringBuilder to each element's own
 * generator. Nothing is returned, so the order in which a caller invokes these methods is the
 * order of the emitted code.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BusinessRules;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DynamicVariablesNodes;
using Jalnora.SELDAZO.Common.GenexusHelpers;
using Jalnora.SELDAZO.Common.GenexusObjectNameMapping;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.StringHelpers;
using Jalnora.SELDAZO.Common.UpdateHelper;
using Jalnora.SELDAZO.Common.UserModule;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Appearance;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.RulesNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates.WizardTransactionName;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardWebForm.Nodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the hidden controls, event and user methods, and variables tied
	// to the web form node; some variable names carry an {InternalName} placeholder instead of a
	// fixed name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventCode, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventCode, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventCode, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EventCode, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "PopOver_UC.ClearComponent", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.None, "SavedGridView", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.None, "GridConfiguration", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.None, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.None, "ModalEventReturnValues", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.None, "ModalWindowOrigin", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.None, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.None, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]
    [VariableDef("Session")]
	[VariableDef("OutFile")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
    [MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "Start", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventCode, MethodVisibilityType_Enum.None, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("Refresh", MethodType_Enum.EventCode, MethodVisibilityType_Enum.DoCode, "Refresh", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// For each grid the lines come out in a fixed order: page default, reload flag, standard
		// actions subroutine call, then either the panel actions refresh or the region visibility
		// updates, and last the select-all header; reordering the appends reorders the generated
		// code.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			FormDesignerPart designer = (FormDesignerPart)KBObjectHelper.GetDesigner(this.KBObject);
			designer.GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode grid in SelectGrids())
			{
				// The grid type is read once here and only decides whether the reload flag is
				// emitted below.
				BaseGridNode.GridType_Enum gridType = grid.GridType;
				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
				// The emitted test sets the page to 1 only while the page variable is empty, so a
				// value it already holds is kept; for a CurrentPage of "GridPage" the three lines
				// read If &GridPage.IsEmpty(), &GridPage = 1, EndIf.
				sb.AppendLine("If &" + grid.CurrentPage + ".IsEmpty()");
				sb.AppendLine("&" + grid.CurrentPage + " = 1");
				sb.AppendLine("EndIf");
				// Only the WithBaseTable and WithoutBaseTable types get the reload flag; grids of
				// any other type emit no reload line.
				if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine("&" + grid.Reload + " = True");
				}
				// Grids that are not GridNode always call their standard actions subroutine; a
				// GridNode calls it only when it has an actions child whose enabled standard
				// actions are non-null and hold at least one item.
				if (!(grid is GridNode) || (actionsNode != null && actionsNode.GetEnabledStandardActions() != null && actionsNode.GetEnabledStandardActions().Count() > 0))
				{
					sb.AppendLine("Do " + grid.StandardActionsInitializationSubroutine);
				}
				// The title test guards against null and empty titles; a transparent grid never
				// reaches this branch and falls through to the else-if instead.
				if (actionsNode?.Title != null && actionsNode.Title.Length > 0 && !grid.IsTransparent)
				{
					sb.AppendLine("Do " + grid.RefreshGridPanelActions);
				}
				else if (grid.ActionsNode != null && grid.ActionsNode.GetEnabledStandardActions() != null && grid.ActionsNode.GetEnabledStandardActions().Count() > 0)
				{
					// The enabled standard actions are fetched again and handed over, so the grid
					// emits the region visibility updates that follow its actions visibility
					// update.
					grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, grid.ActionsNode.GetEnabledStandardActions());
				}

				// The select-all header is added only to non-transparent GridNode grids with
				// multiple selection turned on.
				if (grid is GridNode && grid.HasMultipleSelection && !grid.IsTransparent)
                {
					// ItemSelected is cast straight to string, which throws InvalidCastException
					// if it holds another type; the string is the grid name used inside the
					// generated code.
					string gridName = (string)grid.ItemSelected;
					// TitleFormat is assigned before Title so the format is already set when the
					// HTML title below is stored.
					sb.AppendLine("&" + gridName + ".TitleFormat = 1");
					// For a grid named Grid1 this emits &Grid1.Title = !'<input name="allbox"
					// type="checkbox" onClick="checkallgrid(event,' + !"'Grid1'" + !');" class=""
					// >', so the joined literals give onClick="checkallgrid(event,'Grid1');" with
					// the name in single quotes.
					sb.AppendLine("&" + gridName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + gridName + "'\" +  !');\" class=\"\" >'");
				}
			}
		}

		// The .// path matches MultipleSelection elements at any depth below this node, and each
		// one writes its own initialization into the shared StringBuilder in the order the search
		// returns them.
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The typed foreach casts every matched element to MultipleSelectionNode and throws
			// InvalidCastException on an element of another type.
			foreach (MultipleSelectionNode multipleSelection in base.SelectElements(".//MultipleSelection"))
			{
				multipleSelection.AppendMultipleSelectionInitialization(sb);
			}
		}

		// Delegates to every Attribute element at any depth under the form, each writing its own
		// initialization lines.
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The blank line keeps the attribute block apart from whatever the caller appended
			// just before.
			sb.AppendLine(string.Empty);
			foreach (AttributeNode item in base.SelectElements(".//Attribute"))
			{
				item.GenerateAttributeInitialization(sb);
			}
		}

		// Every Variable element is handled before any SDTVariable element, so plain variable
		// initializations all come first whatever their positions in the tree.
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// The blank line separates the variable block from code written earlier to the same
			// builder.
			sb.AppendLine(string.Empty);
			foreach (VariableNode item in base.SelectElements(".//Variable"))
			{
				item.GenerateVariableInitialization(sb);
			}
			// A second pass over the tree handles SDTVariable elements; with no matches the loop
			// emits nothing and only the blank line stays.
			foreach (SDTVariableNode item2 in base.SelectElements(".//SDTVariable"))
			{
				item2.GenerateVariableInitialization(sb);
			}
		}
    }
}
