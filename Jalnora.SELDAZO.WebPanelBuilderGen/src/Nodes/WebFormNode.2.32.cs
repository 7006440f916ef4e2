/*
 * Builds generated script text for a web form by appending statements to a caller-supplied
 * StringBuilder. The output covers per-grid startup code, multiple-selection setup, attribute and
 * variable definitions, paging-control refresh, and rebuilding selected items from XML. Generated
 * statements start with "\r\n", so each call adds its code on new lines after whatever the builder
 * already holds. Variable and subroutine names come from GetVariableName and
 * ThisPart.GetInternalName for the grid being processed. The class-level attributes register the
 * controls, methods and variables those names refer to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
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
   // Each entry pairs a logical key with the name or expression used in generated code. Method
   // targets are written either as single-quoted names or as dotted member paths. Several variable
   // names embed an {InternalName} placeholder, so one declaration can give a differently named
   // variable per owning node.
   [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "I_ButtonConfirmYes", true)]
   [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "I_ButtonConfirmNo", true)]
   [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "LineSeparatorUserControl", true)]
   [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "ContextHelpUserControl", true)]
   [ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "Section_CondConf_Dialog", true)]
   [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "Table_LineSeparator_ContextHelp_Container", true)]
   [ControlDefAttribute("PopOverSection", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_Section", true)]
   [ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "Section_CondConf_Dialog_Inner", true)]
   [ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "Confirm_Hidden_ActionsTable", true)]
   [ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "TableConditionalConfirm", true)]
   [MethodDefAttribute("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Hidden, "'U_RefreshPage'", false)]
   [MethodDefAttribute("ConfirmNo", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
   [MethodDefAttribute("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Hidden, "'U_OpenPage'", false)]
   [MethodDefAttribute("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Hidden, "'U_StartPage'", false)]
   [MethodDefAttribute("ConfirmYes", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
   [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.SubformsOnly, "PopOver_UC.ActivateComponent", true)]
   [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.SubformsOnly, "PopOver_UC.ClearComponent", true)]
   [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
   [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Hidden, "'U_WizardConfirm'", true)]
   [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_UC", true)]
   [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
   [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.ButtonControl, ControlVisibilityType_Enum.AlwaysVisible, "PopOver_WC", true)]
   [VariableDefAttribute("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
   [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
   [VariableDefAttribute("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
   [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.AlwaysVisible, "MultiRowCurrentIndex", true)]
   [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.AlwaysVisible, "InCollection", true)]
   [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
   [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
   [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
   [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
   [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
   [VariableDefAttribute("GridState", VariableVisibilityType_Enum.AlwaysVisible, "GridState", true)]
   [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.AlwaysVisible, "ActivityListItem", true)]
   [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.AlwaysVisible, "ActivityList", true)]
   [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
   [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
   [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.AlwaysVisible, "ConfirmationSubId", true)]
   [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
   [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
   [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.AlwaysVisible, "LineSeparatorControlsList", true)]
   [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.AlwaysVisible, "ControlsList", true)]
   [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
   [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
   [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
   [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
   [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
   [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
   [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
   [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
   [MethodDefAttribute("Start", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.SubformsOnly, "Start", false)]
   [MethodDefAttribute("Refresh", MethodType_Enum.CallableBuiltIn, MethodVisibilityType_Enum.SubformsOnly, "Refresh", false)]
   [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
   [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
   [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
   [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
   [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
   [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
   [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
   [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
   [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
   [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
   [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
   [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
   [VariableDefAttribute("ActivityLogProperties")]
   [VariableDefAttribute("ActivityLogProperty")]
   public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
   {
      // Emits the start-up statements for every grid returned by SelectGrids, in that order. Each
      // grid gets a CurrentPage default and then optional blocks for reload, standard actions,
      // panel actions and the select-all header.
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected void CodeGridsInitialization( StringBuilder sb )
      {
         ((FormDesignerPart)this.ThisPart).GetSettingsProperties<WebPanelDesignerSettings>();
         foreach (BaseGridNode grid in SelectGrids())
         {
            // The page number is set to 1 only when it is empty, so a page already held is kept.
            // With a variable named P the output is "If &P.IsEmpty()", a tab-indented "&P = 1",
            // then "EndIf".
            sb.AppendFormat("\r\nIf &{0}.IsEmpty()", GetVariableName(grid, "CurrentPage"));
            sb.AppendFormat("\r\n\t&{0} = 1", GetVariableName(grid, "CurrentPage"));
            sb.Append("\r\nEndIf");
            // Only the two base-table grid types get the Reload flag; grids of any other type skip
            // this statement.
            BaseGridNode.GridType_Enum gridType = this.GetGridType(grid);
            if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
            {
               sb.AppendFormat("\r\n&{0} = True", GetVariableName(grid, "Reload"));
            }
            // The standard-actions subroutine call is placed on its own line via
            // Environment.NewLine rather than the "\r\n" used elsewhere.
            if (HasStandardActionsInitialization(grid))
            {
               sb.Append(Environment.NewLine);
               sb.Append("Do " + this.ThisPart.GetInternalName(grid, "StandardActionsInitializationSubroutine"));
            }
            ActionsNode actions = grid.GetChildByType<ActionsNode>();
            // A non-empty actions node on a non-conditional grid gets a call to the
            // RefreshGridPanelActions subroutine. Otherwise, an existing actions node (empty, or
            // on a conditional grid) falls through to the region-visibility branch. A grid with no
            // actions node gets neither.
            if (actions != null && actions.Children.Count > 0 && !grid.IsConditionalGrid())
            {
               sb.Append(string.Format("\r\nDo {0}", this.ThisPart.GetInternalName(grid, "RefreshGridPanelActions")));
            }
            else if (actions != null)
            {
               // Count() enumerates the sequence, so the region-visibility code is emitted only
               // when at least one standard action exists; a null result also skips it.
               IEnumerable<IWebFormAction> standardActions = actions.GetStandardActions();
               if (standardActions != null && standardActions.Count() > 0)
               {
                  grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions.GetStandardActions());
               }
            }
            // The select-all checkbox title is produced only for plain GridNode grids with
            // multiple selection that are not conditional.
            if (grid is GridNode && HasMultipleSelection(grid) && !grid.IsConditionalGrid())
            {
               // TitleFormat is set before Title, and the title is an HTML input built by
               // concatenating three literals. For a variable named S, the middle literal is 'S'
               // in single quotes, giving onClick="checkallgrid(event,'S');". The class attribute
               // is filled with string.Empty.
               sb.AppendFormat("\r\n&{0}.TitleFormat = 1", GetVariableName(grid, "ItemSelected"));
               sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName(grid, "ItemSelected"), string.Empty);
            }
         }
      }
      // Finds every MultipleSelection element anywhere below this node and hands each to
      // ProcessSelectableEntity, which writes into the same builder. The cast assumes each match
      // is a MultipleSelectionNode; any other type throws InvalidCastException.
      [MethodImpl(MethodImplOptions.NoInlining)]
      private void AppendMultipleSelectionInitializationCode( StringBuilder sb )
      {
         foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//MultipleSelection"))
         {
            this.ProcessSelectableEntity((MultipleSelectionNode)node, sb);
         }
      }
      // Writes one leading line break, then passes every Attribute element below this node to
      // CodeAttributeDefinition in the order SelectElements returns them.
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected void CodeAttributesInitialization( StringBuilder sb )
      {
         sb.Append(Environment.NewLine);
         foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//Attribute"))
         {
            this.CodeAttributeDefinition((AttributeNode)node, sb);
         }
      }
      // Plain Variable elements are defined first, then SDTVariable elements through the
      // base-class routine. A single leading line break separates this block from earlier output.
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected void CodeVariablesInitialization( StringBuilder sb )
      {
         sb.Append(Environment.NewLine);
         foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//Variable"))
         {
            this.CodeVariableDefinition((VariableNode)node, sb);
         }
         foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements(".//SDTVariable"))
         {
            base.CodeSDTVariableDefinition((SDTVariableNode)node, sb);
         }
      }
      // Produces no output unless the grid is of the base-table type and has pagination. For such
      // a grid it may reset the counters and always ends with a call to the UpdatePagingControls
      // subroutine.
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected void CodeUpdatePagingControls( StringBuilder sb, BaseGridNode baseGridNode )
      {
         if (this.GetGridType(baseGridNode) != BaseGridNode.GridType_Enum.WithBaseTable || !baseGridNode.GridIsWithPagination())
         {
            return;
         }
         if (!baseGridNode.IsInfiniteScrolling())
         {
            // These two appends each start a new line for LoadCount and HasNextPage; they are
            // skipped for infinite scrolling, where the counters are kept
            // across loads.
            sb.Append("\r\n&" + GetVariableName(baseGridNode, "LoadCount") + "= 0");
            sb.Append("\r\n&" + GetVariableName(baseGridNode, "HasNextPage") + "= False");
         }
         // The subroutine call is emitted for infinite-scrolling grids as well, so paging controls
         // are refreshed even when the counters are not reset.
         sb.AppendFormat("\r\nDo {0}", this.ThisPart.GetInternalName(baseGridNode, "UpdatePagingControls"));
      }
      // Emits a FromXml call that reloads the selection's Items variable from its XMLItems
      // variable. A grid whose selection is null or not a MultipleSelectionNode fails the type
      // test and adds nothing. GetGridMultipleSelection is called again for each name, so it is
      // expected to return the same node each time.
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected void CodeUpdateMultipleSelectionVariables( StringBuilder sb, BaseGridNode baseGridNode )
      {
         if (!(baseGridNode.GetGridMultipleSelection() is MultipleSelectionNode))
         {
            return;
         }
         sb.AppendFormat("\r\n&{0}.FromXml(&{1})", GetVariableName(baseGridNode.GetGridMultipleSelection(), "Items"), GetVariableName(baseGridNode.GetGridMultipleSelection(), "XMLItems"));
      }
   }
}
