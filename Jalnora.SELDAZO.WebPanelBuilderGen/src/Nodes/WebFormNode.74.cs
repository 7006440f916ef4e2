/*
 * Builds generated initialization script text for a web form and appends it to a caller-supplied
 * StringBuilder. The methods walk the form's descendant nodes: grids come from SelectGrids, and
 * multiple selections, attributes and variables come from SelectElements path queries. Each node's
 * code is appended in the order the query yields it, so the order in which callers invoke these
 * methods sets the order of sections in the emitted script. No method returns a value; the builder
 * is the only shared output.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
	using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
	using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

	// These attributes declare by name the controls, methods and variables that the generated form
	// refers to. Several variable names contain an {InternalName} placeholder rather than a fixed
	// name.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Parameter, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Parameter, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Parameter, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Parameter, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Parameter, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Parameter, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Parameter, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Parameter, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Parameter, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Parameter, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Parameter, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Parameter, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Parameter, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Parameter, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Parameter, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Parameter, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Parameter, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Parameter, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Parameter, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Parameter, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Parameter, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Parameter, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Parameter, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Parameter, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Parameter, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Parameter, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Parameter, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Parameter, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Parameter, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Parameter, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Parameter, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Emits per-grid start-up code in one pass per grid. The styling and settings-panel lines
		// appear only for the default generator, while the page default, reload flag, action
		// subroutines and select-all header are emitted for every generator.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// Settings are read once before the loop because every grid uses the same caption
			// prefix and text.
			WebPanelDesignerSettings settings = ((FormDesignerPart)GetDesignerPart(this)).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Only the enum's default value takes this branch, so other generators get no
				// BackColorStyle or settings-panel lines.
				if (WebFormGenerator == default(WebFormGenerators_Enum))
				{
					// The value is boxed only to pass it through string.Format; the emitted line
					// always ends in the literal 3.
					sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", GetComponentName(grid, "Grid"), (object)3));
					if (HasGridSettings(grid))
					{
						// The grid settings table starts hidden in the generated form.
						sb.Append("\r\n" + GetComponentName(grid, "GridSettingsContentOuterTable") + ".Visible = False");
						// The caption is emitted only when the text is non-empty. The prefix and
						// the text become two separate literals joined in the generated code, for
						// example prefix P and text T give Label.Caption = "P" + !" T".
						if (!string.IsNullOrEmpty(GetGridSettingsCaptionText(settings)))
						{
							sb.Append(string.Concat(new string[] {
								"\r\n",
								(string)GetComponentName(grid, "GridSettingsLabel"),
								".Caption = \"",
								(string)GetGridSettingsCaptionPrefix(settings),
								"\" + !\" ",
								(string)GetGridSettingsCaptionText(settings),
								"\""
							}));
						}
					}
				}
				// These three lines emit an If block that sets the current-page variable to 1 when
				// it is empty, so paging starts at page 1 when no page was stored.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", GetAttributeName(grid, "CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", GetAttributeName(grid, "CurrentPage"));
				sb.Append("\r\nEndIf");
				BaseGridNode.GridType_Enum gridType = GetGridType(grid);
				// The reload flag is set to True only for the default grid type or a grid without
				// a base table; other types get no reload line.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", GetAttributeName(grid, "Reload"));
				}
				if (HasStandardActionsInitialization(grid))
				{
					// Unlike the surrounding "\r\n"-prefixed lines, these AppendLine calls put the
					// Do statement on its own line and end it with a line break.
					sb.AppendLine();
					sb.AppendLine("Do " + GetSubroutineName(grid, "StandardActionsInitializationSubroutine"));
				}
				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
				// The panel-actions refresh subroutine is called only when the grid has at least
				// one action and is not restricted. Otherwise, if an actions node still exists,
				// only the region visibility updates for its standard actions are emitted.
				if (actionsNode != null && CountItems(GetActions(actionsNode)) > 0 && !IsGridRestricted(grid))
				{
					sb.Append(string.Format("\r\nDo {0}", GetSubroutineName(grid, "RefreshGridPanelActions")));
				}
				else if (GetActionsNode(grid) != null)
				{
					IEnumerable<IWebFormAction> standardActions = ((ActionsNode)GetActionsNode(grid)).GetStandardActions();
					// A null or empty standard-action sequence skips the visibility update, so no
					// empty invocation is appended.
					bool hasStandardActions = standardActions != null && standardActions.Count() > 0;
					if (hasStandardActions)
					{
						grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)GetActionsNode(grid)).GetStandardActions());
					}
				}
				// Only concrete GridNode instances qualify here, so other BaseGridNode subclasses
				// never get a select-all checkbox even when they have multiple selection.
				if (grid is GridNode && HasMultipleSelection(grid) && !IsGridRestricted(grid))
				{
					// Title format 1 is set just before a title that holds raw HTML markup.
					sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetAttributeName(grid, "ItemSelected"));
					// The {0} placeholder fills both the variable name and the argument passed to
					// checkallgrid, and {1} is always string.Empty, so the emitted class attribute
					// is always empty. For an attribute named Sel the line becomes &Sel.Title =
					// !'<input ... onClick="checkallgrid(event,' + !"'Sel'" +  !');" class="" >'.
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetAttributeName(grid, "ItemSelected"), string.Empty);
				}
			}
		}
		// Appends initialization code for every MultipleSelection descendant, in query order, by
		// delegating each one to AppendMultipleSelectionInitialization.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The foreach casts each yielded node to MultipleSelectionNode, so any node of another
			// type returned by this query would throw InvalidCastException.
			foreach (MultipleSelectionNode multipleSelection in (IEnumerable<BaseDesignerNode>)SelectElements(".//MultipleSelection"))
			{
				AppendMultipleSelectionInitialization(multipleSelection, sb);
			}
		}
		// Appends initialization code for every Attribute descendant; the per-attribute text comes
		// from AppendAttributeInitialization.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The leading line break separates this block from whatever the builder already holds,
			// even when the form has no attributes.
			sb.AppendLine();
			// As with the other queries, each result is cast to AttributeNode, so the query must
			// yield only that type.
			foreach (AttributeNode attribute in (IEnumerable<BaseDesignerNode>)SelectElements(".//Attribute"))
			{
				AppendAttributeInitialization(attribute, sb);
			}
		}
		// Appends initialization code for plain variables first and SDT variables second, each in
		// query order, after a separating line break.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (VariableNode variable in (IEnumerable<BaseDesignerNode>)SelectElements(".//Variable"))
			{
				AppendVariableInitialization(variable, sb);
			}
			// This second pass runs only after every plain variable is written, so all SDT
			// variable initializations follow the plain ones rather than being interleaved by
			// position in the tree.
			foreach (SDTVariableNode sdtVariable in (IEnumerable<BaseDesignerNode>)SelectElements(".//SDTVariable"))
			{
				AppendSDTVariableInitialization(sdtVariable, sb);
			}
		}
	}
}
