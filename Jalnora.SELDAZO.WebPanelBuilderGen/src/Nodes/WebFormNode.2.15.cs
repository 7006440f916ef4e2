/*
 * Produces initialization code for a web form as macro-language lines appended to a StringBuilder
 * that the caller passes in and every method writes to. The class attributes declare the
 * variables, methods and controls the form's generated object can have. Each method walks
 * descendant nodes of the form and lets each node append its own code. Output order follows the
 * order of the loops, so a caller that runs several of these methods in sequence gets their blocks
 * in that same sequence.
 */
using System;
using System.Collections;
using System.Text;
using System.Resources;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Cells;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Controls;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Types;
using Jalnora.Elderen.Common.Enums;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Parts.WebForm;
using Jalnora.Elderen.Common.Enums.SpecificProperties;
using Jalnora.Elderen.Common.Enums.Theme;
using Jalnora.Elderen.Common.Enums.Theme.MasterPage;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Language.Parser.ANTLR.Expressions;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Architecture.Language.Parser.ANTLR.Lexer;
using Jalnora.Architecture.Common.Expression;
using Jalnora.Architecture.Language.Util;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Errors.Collections;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics.Validations;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef gives a logical name, a visibility and the generated variable name, which
	// can differ from the logical one (StepCompleted becomes WizardStepCompleted). Three filter
	// entries put an {InternalName} token inside the generated name, and Session, Guid, OutFile
	// and the two ActivityLog entries give only a name. MethodDef and ControlDef follow the same
	// pattern for events and controls.
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Read, "ConfirmMessage", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Read, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Read, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Read, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Read, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Read, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Read, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Read, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Read, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Read, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Read, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Read, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Read, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Read, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Read, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Read, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Read, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Read, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Read, "Window", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Read, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Read, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Read, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Read, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Read, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Read, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Read, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Read, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Read, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Read, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Read, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Read, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Read, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Read, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Read, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Read, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Read, "GridColumns", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, ISelectWebFormGenerator, IMethodsGenerator, IWebFormGenerator,IAbstractWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#pragma warning disable 169
		// Writes initialization code for every MultipleSelection node under the form, in the order
		// the selection returns them, by delegating each one to AppendMultipleInitializationCode
		// with the same builder.
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// ".//MultipleSelection" matches descendants at any depth, not only direct children.
			// The foreach casts each match, so a match that is not a MultipleSelectionNode throws
			// InvalidCastException.
			foreach (MultipleSelectionNode node in base.SelectElements(".//MultipleSelection"))
			{
				AppendMultipleInitializationCode(node, sb);
			}
		}
		#pragma warning restore 169
		
		// Emits startup code for each grid under the form. Every grid gets its reload code and a
		// select-all checkbox title. Grids that have actions also get action setup, pagination
		// defaults, panel refresh and region visibility code, as far as their flags and type
		// allow.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode baseGrid in SelectGrids())
			{
				// Reload code comes first, so the title and action code below are appended after
				// it within the same grid's block.
				baseGrid.AppendGridReloadCode(sb);
				// TitleFormat is set to 1 before the Title assignment, which holds raw HTML markup
				// rather than plain text.
				sb.AppendMacroLine("&" + baseGrid.ItemSelected + ".TitleFormat = 1");
				// The title is an HTML checkbox whose onClick calls checkallgrid with the event
				// and the grid's ItemSelected variable name quoted. For a grid whose ItemSelected
				// is Sel, the handler text reads checkallgrid(event,'Sel').
				sb.AppendMacroLine("&" + baseGrid.ItemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'"+ baseGrid.ItemSelected +"'\" +  !');\" class=\"\" >'");
				// Only GridNode grids reach the action code, and only when an ActionsNode child
				// exists and HasActions is true. Other BaseGridNode kinds get just the reload and
				// title lines above.
				if (baseGrid is GridNode && baseGrid.GetChild<ActionsNode>() != null && baseGrid.HasActions)
				{
					// The cast is safe here because the is-check in the condition above already
					// passed.
					BaseGridNode.GridType_Enum type = ((GridNode)baseGrid).Type;

					// Grids of type WithoutBaseTable and grids whose actions node holds zero
					// actions skip everything below, including the pagination defaults.
					if (type != BaseGridNode.GridType_Enum.WithoutBaseTable && baseGrid.GetChildByType<ActionsNode>().Actions.Count > 0)
					{
						if (baseGrid.SupportStandardActions)
						{
							// The standard-actions subroutine is called before the pagination and
							// refresh code, so the generated program runs them in that order.
							sb.AppendMacroLine("Do " + baseGrid.StandardActionsInitializationSubroutine);
						}

						// Only paginated grids get a page default. An empty current page becomes 1
						// while a page already set is left alone, and Reload is then set to True
						// unconditionally.
						if(type == BaseGridNode.GridType_Enum.WithPagination)
						{
							sb.AppendMacroLine("If &" + baseGrid.CurrentPage + ".IsEmpty()");
							sb.AppendMacroLine("&" + baseGrid.CurrentPage + " = 1");
							sb.AppendMacroLine("EndIf");
							sb.AppendMacroLine("&" + baseGrid.Reload + " = True");
						}


						// The refresh-panel subroutine call is emitted only for grids that report
						// support for it.
						if (baseGrid.SupportRefreshPanel)
						{
							sb.AppendMacroLine(string.Format("Do {0}",baseGrid.RefreshGridPanelActions));
						}

						// Null and empty results are both treated as "no enabled standard
						// actions", so no region visibility code is written in either case.
						IEnumerable<IWebFormAction> enabledActions = ((ActionsNode)baseGrid.GetChild<ActionsNode>()).GetEnabledStandardActions();
						if (enabledActions != null && enabledActions.Count() > 0)
						{
							// The region visibility update is appended after the actions' own
							// visibility code, matching the method name's "after actions
							// visibility update".
							baseGrid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGrid.GetChild<ActionsNode>()).GetEnabledStandardActions());
						}
					}
				}
			}
		}
		#pragma warning restore 169
		
		#pragma warning disable 169
		// Appends a blank line, then lets every Attribute node under the form, at any depth, write
		// its own initialization code in document order.
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			if(true && true && true && true)
			{
				// The leading blank line keeps this block apart from whatever the builder already
				// holds.
				sb.AppendLine();
				// A match that is not an AttributeNode throws InvalidCastException from the
				// foreach cast.
				foreach (AttributeNode attributesNode in base.SelectElements(".//Attribute"))
				{
					attributesNode.AppendAttributeInitializationCode(sb);
				}
			}
		}
		#pragma warning restore 169
		
		#pragma warning disable 169
		// Writes variable initialization in two passes over the same builder: all Variable nodes
		// first, then all SDTVariable nodes, each found at any depth under the form.
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// The blank line separates these lines from earlier output in the builder.
			sb.AppendLine();
			foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
			{
				variableNode.AppendVariableInitializationCode(sb);
			}
			if(true)
			{
				// SDT variables are handled after plain variables, so any SDT initialization in
				// the output appears below every plain variable's initialization.
				foreach (SDTVariableNode sdtvariableNode in base.SelectElements(".//SDTVariable"))
				{
					sdtvariableNode.AppendSDTVariableInitializationCode(sb);
				}
			}
		}
		#pragma warning restore 169

	}

}
