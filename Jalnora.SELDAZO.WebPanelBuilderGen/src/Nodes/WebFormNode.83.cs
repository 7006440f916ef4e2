/*
 * Builds the startup source text for a web form by walking its node tree and appending generated
 * statements to a caller-supplied StringBuilder. The grid method handles each grid from
 * SelectGrids in turn and writes paging defaults, reload flags, action setup and a select-all
 * header into the builder. The other three methods select nodes by path (MultipleSelection,
 * Attribute, Variable, SDTVariable) and let each node append its own initialization. The methods
 * share only the builder and the node tree, so the order in which callers invoke them fixes the
 * order of the emitted statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Class-level declarations that pair each internal key with the name used in generated code,
	// together with its kind (control, event, subroutine or variable) and a visibility. Two
	// VariableDef entries give only the key.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// For each grid, in SelectGrids order, writes statements in a fixed sequence: EO-only
		// styling, the current-page default, the reload flag, standard-action calls, then the
		// select-all checkbox title.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// Settings are read once, before the loop. The cast throws InvalidCastException if the
			// designer part is not a FormDesignerPart.
			WebPanelDesignerSettings settings = ((FormDesignerPart)GetDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>();
			using (IEnumerator<BaseGridNode> enumerator = SelectGrids().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BaseGridNode current = enumerator.Current;
					// Styling and grid-settings lines are emitted only when the form's generator
					// is EO. Other generators go straight to the current-page default.
					if (WebFormGenerator == WebFormGenerators_Enum.EO)
					{
						sb.AppendLine(string.Format("\r\n{0}.BackColorStyle = {1}", current.GetControlName("Grid"), 3));
						if (current.ShowGridSettings)
						{
							// Only grids with ShowGridSettings get the hidden settings container
							// and, when a subtitle exists, the label caption.
							sb.AppendLine("\r\n" + current.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
							if (!string.IsNullOrEmpty(settings.GridSubtitle))
							{
								// Builds a generated-code string concatenation: the title in
								// quotes, then a !-prefixed literal holding a space and the
								// subtitle. For example, title Orders and subtitle open give
								// Caption = "Orders" + !" open".
								sb.AppendLine("\r\n" + current.GetControlName("GridSettingsLabel") + ".Caption = \"" + settings.GridTitle + "\" + !\" " + settings.GridSubtitle + "\"");
							}
						}
					}
					// These three lines emit an If block that sets the grid's current-page
					// variable to 1 whenever it is empty.
					sb.AppendFormatLine("\r\nIf &{0}.IsEmpty()", current.GetVariableName("CurrentPage"));
					sb.AppendFormatLine("\r\n\t&{0} = 1", current.GetVariableName("CurrentPage"));
					sb.AppendLine("\r\nEndIf");
					BaseGridNode.GridType_Enum gridType = current.GridType;
					// Only the WithBaseTable and WithoutBaseTable grid types get a Reload
					// assignment. Any other grid type skips it.
					if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						sb.AppendFormatLine("\r\n&{0} = True", current.GetVariableName("Reload"));
					}
					if (current.HasStandardActions)
					{
						// The subroutine call is written with Append, so it ends without a line
						// break. Each later statement this method writes starts with \r\n, which
						// keeps the statements on separate lines.
						sb.AppendLine();
						sb.Append("Do " + current.GetMethodName("StandardActionsInitializationSubroutine"));
					}
					ActionsNode actionsNode = current.GetChildByType<ActionsNode>();
					// An editable grid whose actions node has at least one standard action gets a
					// call to its panel-actions refresh subroutine. Otherwise, when an actions
					// node exists, the else branch runs instead. For example, a read-only grid
					// with two standard actions takes the else branch.
					if (actionsNode != null && actionsNode.GetStandardActions().Count() > 0 && !current.IsReadOnly)
					{
						sb.AppendLine(string.Format("\r\nDo {0}", current.GetMethodName("RefreshGridPanelActions")));
					}
					else if (current.GetChildByType<ActionsNode>() != null)
					{
						// Standard actions are fetched again here and checked for null and for at
						// least one item. An actions node with no standard actions therefore
						// appends nothing.
						IEnumerable<IWebFormAction> standardActions = current.GetChildByType<ActionsNode>().GetStandardActions();
						if (standardActions != null && standardActions.Count() > 0)
						{
							// The grid writes its own region-visibility updates for the actions,
							// so the exact text depends on the grid node.
							current.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, current.GetChildByType<ActionsNode>().GetStandardActions());
						}
					}
					// Only GridNode instances qualify here, not other BaseGridNode kinds. They
					// also need multiple selection and must not be read-only.
					if (current is GridNode && current.HasMultipleSelection && !current.IsReadOnly)
					{
						sb.AppendFormatLine("\r\n&{0}.TitleFormat = 1", current.GetVariableName("ItemSelected"));
						// Placeholder {0} appears twice, so the item-selected variable name is
						// both the assignment target and the quoted argument to checkallgrid.
						// Placeholder {1} is filled with string.Empty, which leaves the class
						// attribute empty.
						sb.AppendFormatLine("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", current.GetVariableName("ItemSelected"), string.Empty);
					}
				}
			}
		}

		// Every MultipleSelection node under the form appends its own initialization, in the order
		// SelectElements returns them. If nothing matches, nothing is written.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			using (IEnumerator<BaseDesignerNode> enumerator = ((IEnumerable<BaseDesignerNode>)SelectElements(".//MultipleSelection")).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// The cast goes through object, so it throws InvalidCastException if a matched
					// node is not a MultipleSelectionNode.
					MultipleSelectionNode multipleSelectionNode = (MultipleSelectionNode)(object)enumerator.Current;
					multipleSelectionNode.AppendInitializationCode(sb);
				}
			}
		}

		// Writes a blank line, then each Attribute node's initialization in selection order. The
		// blank line is written even when the form has no attributes.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			using (IEnumerator<BaseDesignerNode> enumerator = ((IEnumerable<BaseDesignerNode>)SelectElements(".//Attribute")).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// The cast throws if a node matched by the Attribute path is not an
					// AttributeNode.
					AttributeNode attributeNode = (AttributeNode)(object)enumerator.Current;
					attributeNode.AppendInitializationCode(sb);
				}
			}
		}

		// Writes a blank line, then the initialization of every Variable node, and only after that
		// every SDTVariable node. All plain-variable statements therefore precede SDT-variable
		// statements in the output.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			using (IEnumerator<BaseDesignerNode> enumerator = ((IEnumerable<BaseDesignerNode>)SelectElements(".//Variable")).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					VariableNode variableNode = (VariableNode)(object)enumerator.Current;
					variableNode.AppendInitializationCode(sb);
				}
			}
			// SDT variables are selected by a separate path, so a node appears in this loop only
			// if it matches SDTVariable, not Variable.
			using (IEnumerator<BaseDesignerNode> enumerator = ((IEnumerable<BaseDesignerNode>)SelectElements(".//SDTVariable")).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SDTVariableNode sdtVariableNode = (SDTVariableNode)(object)enumerator.Current;
					sdtVariableNode.AppendInitializationCode(sb);
				}
			}
		}
	}
}
