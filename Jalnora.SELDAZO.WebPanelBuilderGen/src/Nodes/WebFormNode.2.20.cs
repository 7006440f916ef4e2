/*
 * Builds the initialization section of a web form's generated code by appending source lines such
 * as If/EndIf blocks, assignments and Do calls to a caller-supplied StringBuilder. The methods
 * walk the designer node tree, either through SelectGrids or through descendant queries by element
 * name, and hand each node to a per-node append helper. The StringBuilder is the only state they
 * share and none of them returns anything, so the order in which callers run them is the order of
 * the emitted code.
 */
using System.Linq;
using System.Text;

using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Core.Descriptors;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Engine.Properties;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.DesignerTypes.RuleGenerator.HtmlRuleGeneratorItems;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HtmlGenerator;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Serialization;
using System.Xml.Serialization;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using Artech.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.PathHandlers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.HTMLFormProcesor;
using LanviRa.Utils.TypeSource;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register this node as "WebForm" and declare the events, subroutines,
	// variables and controls it contributes, each with its generated name; MethodDef entries also
	// give the method kind and visibility.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm

	{
		// Emits one initialization block per grid from SelectGrids, in that order; each block's
		// contents depend on the grid's type, its actions and its selection settings.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			((FormDesignerPart)this.Node).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (var grid in this.SelectGrids())
			{
				// These three lines default the grid's page number, so a page variable named P
				// yields "If &P.IsEmpty()", "&P = 1", "EndIf"; a page that already has a value is
				// left as it is.
				sb.AppendLine(string.Format("If &{0}.IsEmpty()", grid.CurrentPage.ToString()));
				sb.AppendLine(string.Format("&{0} = 1", grid.CurrentPage));
				sb.AppendLine("EndIf");

				// Only grids without a header get the extra setup code, which the grid node writes
				// itself.
				if (grid.HasNoHeaderGrid())
					grid.AppendNoHeaderGridInitializationCode(sb);

				// Grids with or without a base table get their Reload flag set to True; Dynamic
				// grids and any other type emit nothing here.
				switch (grid.GridType)
				{
					case BaseGridNode.GridType_Enum.WithBaseTable:
					case BaseGridNode.GridType_Enum.WithoutBaseTable:
						sb.AppendLine(string.Format("&{0} = True", grid.Reload));
						break;

					case BaseGridNode.GridType_Enum.Dynamic:
					default:
						break;
				}

				// Standard-action setup is a subroutine call, so the grid's
				// StandardActionsInitializationSubroutine must be defined elsewhere in the
				// generated code.
				if (grid.HasStandardActions())
					sb.AppendLine("Do " + grid.StandardActionsInitializationSubroutine);

				// The panel-actions refresh call is emitted only when an ActionsNode child exists,
				// has at least one child, and the grid is not a list; a missing ActionsNode skips
				// it without error.
				var actions = grid.GetChildByType<ActionsNode>();
				if (actions != null && actions.Children.Count > 0 && !grid.IsList())
				{
					sb.AppendLine(string.Format("Do {0}", grid.RefreshGridPanelActions));
				}

				// The null-conditional chain makes the comparison false when there is no
				// ActionsNode or no enabled-actions result, so region visibility updates are
				// emitted only when at least one standard action is enabled.
				if ((grid.GetChildByType<ActionsNode>() as ActionsNode)?.GetEnabledStandardActions()?.Count() > 0)
				{
					grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, (grid.GetChildByType<ActionsNode>() as ActionsNode).GetEnabledStandardActions());
				}

				// Only a GridNode with AllowMultipleSelection that is not a list gets a select-all
				// header; any other grid kind skips this block.
				if (grid is GridNode && ((GridNode)grid).AllowMultipleSelection && !grid.IsList())
				{
					var itemSlected = (string)grid.ItemSelected;
					// The ItemSelected column's title format is set to 1 before the title is given
					// markup text.
					sb.AppendLine(string.Format("&{0}.TitleFormat = 1", itemSlected));
					// The {0} placeholder appears twice in the format string and both receive the
					// ItemSelected name; the second is wrapped in single quotes, so the generated
					// checkbox passes that column name as a string to checkallgrid along with the
					// click event.
					sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"\" >'", itemSlected));
				}
			}
		}

		// Visits every MultipleSelection element at any depth under this node, in query order, and
		// lets the per-item helper write its initialization lines.
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (var multipleSelection in base.SelectElements(".//MultipleSelection"))
			{
				// The cast assumes each match is a MultipleSelectionNode; any other node type
				// returned by the query would throw InvalidCastException.
				AppendMultipleSelectionItemsInitializationCode((MultipleSelectionNode)multipleSelection, sb);
			}
		}

		// Writes initialization code for every Attribute element at any depth below this node, one
		// helper call per attribute.
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The blank line separates this section from whatever the StringBuilder already holds.
			sb.AppendLine();
			foreach (var att in base.SelectElements(".//Attribute"))
			{
				// As with multiple selections, each matched element is cast to AttributeNode
				// before its code is appended.
				AppendAttributeInitializationCode((AttributeNode)att, sb);
			}
		}

		// Appends variable initialization in two passes, first all Variable elements and then all
		// SDTVariable elements, so plain variables always precede structured ones in the output.
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// A leading blank line keeps this section apart from the attribute section when both
			// are written in sequence.
			sb.AppendLine();
			foreach (var var in base.SelectElements(".//Variable"))
			{
				AppendVariableInitializationCode((VariableNode)var, sb);
			}

			// SDT variables are queried separately from plain variables, so the two element names
			// produce separate passes, each handled by its own helper.
			foreach (var var in base.SelectElements(".//SDTVariable"))
			{
				AppendSDTVariableInitializationCode((SDTVariableNode)var, sb);
			}

		}
	}
}
