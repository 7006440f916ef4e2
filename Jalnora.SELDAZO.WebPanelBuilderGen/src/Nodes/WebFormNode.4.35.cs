/*
 * Builds the initialization section of generated web panel code as text, appending statements to a
 * caller-supplied StringBuilder: If/Else/EndIf lines, assignments to &variables, property settings
 * on controls and Do calls to subroutines. Grids get the most work, because the statements they
 * emit depend on grid type, designer settings, standard actions and the grid's display and load
 * modes. The multiple-selection, attribute and variable entry points each walk this node's
 * descendants by path and hand every element to a per-element helper, so the output order follows
 * tree order. The methods only append to the builder and never clear it, so the caller decides the
 * order in which the sections appear.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Language;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.ThemeClasses;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.FormLayout.Core;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Command;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.Table;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.CustomizerGeneration.Html;
using Jalnora.SELDAZO.IDE.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using static Jalnora.SELDAZO.ObjectDesigner.FormLayout.Core.VerificationMessages;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.MigrationHelper;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes each pair a key with a target name
	// string, for example PopOverClearComponent with PopOver_UC.ClearComponent. Several variable
	// targets embed an {InternalName} placeholder, so each form instance gets its own name for
	// those variables.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "Section_CondConf_Dialog_Inner", true), CodeParseHelper.MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DoNotAppendCSharp, "PopOver_UC.ClearComponent", true) ,CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Method, "GlobalEvents.SELDAZO_WizardConfirm", true) ,CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.CantModify, "'U_WizardConfirm'", true), CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DoNotAppendCSharp, "PopOver_UC.ActivateComponent", true)]
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.CantModify, "'U_StartPage'", false)]
    [CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.CantModify, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "I_ButtonConfirmNo", true)]     
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "Section_CondConf_Dialog", true)]	
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "Table_LineSeparator_ContextHelp_Container", true)]
    
    [CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Method, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Method, "'ConfirmNo'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "PopOver_WC", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.CantModify, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.CantModify, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.CantModify, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.CantModify, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.CantModify, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.CantModify, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.CantModify, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.CantModify, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.CantModify, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.CantModify, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.CantModify, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]	
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.CantModify, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)] 
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.CantModify, "HttpRequest", false)]	
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.CantModify, "LineSeparatorControlsListItem", true)]
	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.CantModify, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.CantModify, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.CantModify, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.CantModify, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.CantModify, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.CantModify, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DoNotAppendCSharp, "Refresh", false)]
    [CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.CantModify, "'U_OpenPage'", false)]
    [CodeParseHelper.MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.DoNotAppendCSharp, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.CantModify, "MultipleFilterItem_{InternalName}", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Everytime, "PopOver_UC", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.CantModify, "ConfirmationRequired", true)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.CantModify, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.CantModify, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.CantModify, "WizardItemInCollection", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.CantModify, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.CantModify, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.CantModify, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.CantModify, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.CantModify, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.CantModify, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		#region Grid entry point
		// NoInlining stops the JIT from inlining this method, so it always keeps its own stack
		// frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The designer settings of the owning part are read once and shared by every grid in
			// the loop. They supply the localization switch, the no-records message and the Br
			// literal.
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();		
			// Grids are handled one at a time, in the order SelectGrids returns them. Each grid's
			// statements are appended as a complete group before the next grid starts.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Only GridNode instances get the alternating background style; other BaseGridNode
				// kinds skip this line.
				if(grid is GridNode )
				{ 
					// Emits an assignment of the Even style, as an integer, on the grid-side
					// control, e.g. "\r\nMyGrid.BackColorStyle = 2" if Even were 2.
					sb.Append(String.Format("\r\n{0}.BackColorStyle = {1}", grid.GetPropertyValue<string>(P.GridLabelNameGridSide), (int)BackColorStyles.Even));				
				}
				// Pagination statements are appended before any visibility or caption logic, so
				// they come first in each grid's block.
				gridInitPagination(grid, sb);

				// The grid type is computed once and reused by the localized caption block and the
				// select-all column check below.
				BaseGridNode.GridType_Enum gridType = grid.GetGridType();
				// The localized no-records caption is generated only for the WebpanelWeb
				// generator, and only when the settings enable grid localization.
				if (WebFormGenerator == WebFormGenerators_Enum.WebpanelWeb 
                    && settings.LocalizeGrids())
				{
					// The caption block runs only when the grid has an ActionsNode child whose
					// standard-actions list is non-null and has at least one entry.
					ActionsNode actions = grid.GetChildByType<ActionsNode>();
					if ((actions != null) && (actions.GetStandardActions() != null) && 
						 (actions.GetStandardActions().Count() > 0))
					{
						// A grid without a base table is handled through its internal table
						// control, not through an emptiness test on the grid variable.
						if(gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.Append(String.Format("\r\n{0}.GridInternalTable.Visible = False", grid.GetPropertyValue<string>(P.GridLabelNameGridSide)));
							sb.Append("\r\nElse");
						}
						else
						{
							// For grids with a base table, the emptiness test is made on the
							// variable named after the grid-side label, written as &Name.
							sb.Append(String.Format("\r\nIf &{0}.IsEmpty()", grid.GetPropertyValue<string>(P.GridLabelNameGridSide)));
						}

						// The caption joins the configured no-records message with the Br literal
						// from the settings; in the panel language the ! prefix marks the literal.
						// For example, a message "No data" and a literal "<br>" produce Caption =
						// "No data" + !" <br>".
						sb.Append(String.Format("\r\n{0}.Caption = \"{1}\" + !\" {2}\"", 
							grid.GetPropertyValue<string>(P.GridLabelName),
							settings.NoRecordsFoundWebPanelMessage,
							settings.Literals.Br));
						
						if(gridType != BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.Append("\r\nElse");
						}
						// Resets the grid's current-page variable to 1. The line is tab-indented,
						// so it reads as nested under the preceding branch.
						sb.Append(String.Format("\r\n\t&{0} = 1",
							grid.GetPropertyValue<string>(P.GridLabelCurrentPage)));
						if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							sb.Append("\r\nEndIf");
						}
						// The actions child and its standard-actions list are fetched again here,
						// not reused from actions above; GetStandardActions is called up to three
						// more times.
						if (((ActionsNode)grid.GetChildByType<ActionsNode>()).GetStandardActions() != null)
						{
							IEnumerable<IWebFormAction> actionsList = 
							((ActionsNode)grid.GetChildByType<ActionsNode>()).GetStandardActions();
							if (actionsList.Count() > 0)
							{
								// Region visibility updates are emitted only after the action
								// visibility statements, and only when standard actions exist, so
								// regions are evaluated against the actions' final visibility.
								grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)grid.GetChildByType<ActionsNode>()).GetStandardActions());
							}
						}
					}
				}
				// Name of the per-row selection checkbox variable. It is used both as the target
				// of the Title assignment and as the argument passed to the client-side select-all
				// handler.
				string gridItemSelectedVar = grid.GetPropertyValue<string>(P.GridLabelNameCheckBoxVariable);
				// Every grid sets its reload flag to True during initialization, whatever its type
				// or settings.
				sb.Append(String.Format("\r\n&{0} = True", grid.GetPropertyValue<string>(P.GridLabelNameReload)));
				
				// The select-all header checkbox is emitted only when the item-selected column is
				// enabled, and never for grids without a base table.
				if (grid.GetPropertyValue<bool>(P.GridLabelColumnItemSelected) && gridType!=BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					// {0} appears twice. For a variable named Sel this emits &Sel.Title = !'<input
					// name="allbox" type="checkbox" onClick="checkallgrid(event,' + !"'Sel'" +
					// !');" class="" >'. The class attribute is always empty because string.Empty
					// is passed for {1}.
					sb.Append(String.Format("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", gridItemSelectedVar, string.Empty));
					// TitleFormat = 1 is set on the item-selected control, not on the checkbox
					// variable that received the HTML title.
					sb.Append(String.Format("\r\n&{0}.TitleFormat = 1", grid.GetPropertyValue<string>(P.GridLabelNameItemSelectedControl)));
				}
				// Grids shown by current page, or displayed by condition, start hidden until a
				// current-page value exists.
				if ((grid.GetPropertyValue<bool>(P.GridIsCurrentPageGrid) || ((grid.GetPropertyValue<BaseGridNode.GridDisplayType_Enum>(P.GridDisplayWhenModified) == BaseGridNode.GridDisplayType_Enum.ByCondition)))	)
				{
					// Emits a complete If/Else/EndIf block: the grid side is hidden when
					// &CurrentPage is empty and shown otherwise.
					sb.Append(String.Format("\r\nIf &{0}.IsEmpty()", grid.GetPropertyValue<string>(P.GridLabelCurrentPage)));
					sb.Append(String.Format("\r\n{0}.Visible = False", grid.GetPropertyValue<String>(P.GridLabelNameGridSide)));
					sb.Append("\r\nElse");
					sb.Append(String.Format("\r\n{0}.Visible = True", grid.GetPropertyValue<string>(P.GridLabelNameGridSide)));
					sb.Append("\r\nEndIf");					
				}				
  					
				// This test reads the grid-type property directly, not the gridType value computed
				// above. Everything inside emits Do calls, in a fixed order, for subroutines that
				// exist only for grids with a base table.
				if (grid.GetPropertyValue<BaseGridNode.GridType_Enum>(P.GridLabelGridType) != BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					// Additional-data initialization is called before the rendering-object
					// subroutine, and both run before any optional step below.
					sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameAdditionalsInit)));
					sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameRenderingObj)));
					// The shared grid-initialization subroutine is called only when the
					// personalization id differs from the empty string.
					if (grid.GetPropertyValue<string>(P.GridPersonalizationId) != "")
                    {
						sb.Append(String.Format("\r\nDo {0}", HTMLProcessor.GRIDINITIALIZATION_SUBROUTINENAME));
					}
					if (grid.GetPropertyValue<bool>(P.GridSearchEnabled))
                    {
						sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameSearch))); 
					}
					// HasRestStatus drives two separate calls: the status-code subroutine here,
					// and the action-status subroutine near the end of this block.
					if (HasRestStatus(grid))
					{
						sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameRestStatusCode)));
					}
                    if (grid.HasPagingBar())
					{
						sb.Append(String.Format("\r\nDo {0}", C.SetPagingBarProperties));
					}
					// Display-by-condition grids also get their refresh-display subroutine called
					// during initialization.
					if ((grid.GetPropertyValue<BaseGridNode.GridDisplayType_Enum>(P.GridDisplayWhenModified) == BaseGridNode.GridDisplayType_Enum.ByCondition))
					{
						sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameRefreshDisplay)));
					}
					// Unlike the caption block above, this standard-actions initialization call
					// does not depend on the generator or on the localization setting.
					ActionsNode actions = grid.GetChildByType<ActionsNode>();
					if ((actions != null) && (actions.GetStandardActions() != null) && 
							(actions.GetStandardActions().Count() > 0))
					{
						string subrutine = grid.GetPropertyValue<string>(P.GridLabelNameStdActionsInitialization);
						sb.Append(String.Format("\r\nDo {0}", subrutine));
						
					}
					// CheckToShow and WhenModified are tested independently. If both conditions
					// held, the additionals-set subroutine would be called twice.
					if (grid.GetPropertyValue<BaseGridNode.GridLoadType_Enum>(P.GridLoadType)== BaseGridNode.GridLoadType_Enum.CheckToShow)
					{
						string subrutine=grid.GetPropertyValue<string>(P.GridLabelNameAdditionalsSet);
						sb.Append(String.Format("\r\nDo {0}", subrutine));

					}
					// For WhenModified grids, the shared load-when-show subroutine runs before the
					// grid's own additionals-set subroutine.
					if (grid.GetPropertyValue<BaseGridNode.GridDisplayType_Enum>(P.GridDisplayWhenModified) == BaseGridNode.GridDisplayType_Enum.WhenModified)
					{
						sb.Append(String.Format("\r\nDo {0}", C.GridAdditionalsLoadWhenShow));
						sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameAdditionalsSet)));					
					}
					if(HasRestStatus(grid))
					{
						sb.Append(String.Format("\r\nDo {0}", grid.GetPropertyValue<string>(P.GridLabelNameSetRestActionStatus)));
					}
					// The grid panel actions refresh is called for every grid that has a base
					// table, and it is always the last call in that grid's block.
					string subroutine0=grid.GetPropertyValue<string>(P.GridLabelNameRefreshGridPanelActions);
					sb.Append(String.Format("\r\nDo {0}", subroutine0));

				}				
			}
        }
		#endregion
		#region Multiple Selection entry point
		// NoInlining stops the JIT from inlining this method, so it keeps its own stack frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The .//MultipleSelection path matches every MultipleSelection descendant at any
			// depth, not just direct children. The explicit foreach type casts each match, so an
			// element of another type would throw InvalidCastException.
			foreach (MultipleSelectionNode multipleSelection in this.SelectElements(".//MultipleSelection"))
			{				
				// All statement text for a selection comes from gxMultipleSelectionInit; this
				// method only fixes the iteration order.
				gxMultipleSelectionInit(multipleSelection, sb);								
			}			
		}
		#endregion
		#region Attribute entry point
		// NoInlining stops the JIT from inlining this method, so it keeps its own stack frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// Visits every Attribute descendant in tree order. The foreach cast requires each
			// match to be an AttributeNode.
			foreach (AttributeNode attNode in this.SelectElements(".//Attribute"))
			{
				// gxAttributeInit appends one attribute's initialization statements; nothing is
				// emitted when the form has no attributes.
				gxAttributeInit(attNode, sb);
			}
        }
		#endregion
		#region Variables entry point
		// NoInlining stops the JIT from inlining this method, so it keeps its own stack frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			// Plain variables are initialized first, so all their statements precede any SDT
			// variable statements in the output.
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				gxVariableInit(variable, sb);					
			}								
			// SDT variables are handled in a second pass with their own helper, so an SDT variable
			// is initialized only after every plain variable has been, whatever their positions in
			// the tree.
			foreach (SDTVariableNode variable in this.SelectElements(".//SDTVariable"))
			{
				// gxSDTVariableInit appends one SDT variable's initialization statements to the
				// same builder.
				gxSDTVariableInit(variable, sb);
			}
		}
		#endregion
	}
}
