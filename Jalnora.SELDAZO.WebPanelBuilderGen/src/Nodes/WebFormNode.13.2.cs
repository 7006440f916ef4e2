/*
 * Builds the text of generated event code for a web panel by appending lines to a StringBuilder
 * that the caller passes in. Each helper walks nodes of the designer tree, such as layout content,
 * filters, grids, line separators and attribute groups. It either appends the code those nodes
 * produce or writes grid-sizing and load statements itself. Nothing is returned, so the output
 * order is the order in which the caller invokes the helpers. Variable and control names in the
 * emitted lines come from node property values through GetPropertyValue.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.BusinessRules;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.ObjectDesigner.RulesGenerator;
using LanviRa.Utils;
using LanviRa.CodeParseHelper;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.SemanticDateRangeFilterNodes;
using Jalnora.SELDAZO.Common.Helpers.StateManagement;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // The attributes declare the controls, variables and events this node contributes, each pairing
   // a logical name with the name used in generated code. A few generated names, such as
   // SELDAZOFilterValuesSDT_{InternalName}, contain an {InternalName} placeholder. Most others,
   // like GridState or ModalWindowOrigin, are fixed text.
   [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "K2BT_ModalWindowComponent", true)]
   [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "K2BT_ModalWindow", true)]
   [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "Table_LineSeparator_ContextHelp_Container", true)]
   [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "ContextHelpUserControl", true)]
   [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "LineSeparatorUserControl", true)]
   [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "PopOver_WC", true)]
   [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "PopOver_UC", true)]
   [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "PopOver_Section", true)]
   [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HIDDEN, "GridColumnSelectedByDefault", true)]
   [VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN, "GridColumn", true)]
   [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.HIDDEN, "SELDAZOFilterValuesSDT_{InternalName}", true)]
   [VariableDef("ColumnTitle", VariableVisibilityType_Enum.HIDDEN, "ColumnTitle", true)]
   [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.HIDDEN, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
   [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HIDDEN, "MultipleFilterItem_{InternalName}", true)]
   [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HIDDEN, "ModalWindowOrigin", true)]
   [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "Start", false)]
   [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.HIDDEN, "ModalEventProgramName", true)]
   [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HIDDEN, "ModalEventReturnValues", true)]
   [MethodDef("StartPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
   [MethodDef("OpenPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
   [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "Refresh", false)]
   [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = new string[] {
    "Title"})]
   [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalConfirmed", true)]
   [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ClearComponent", true)]
   [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "PopOver_UC.ActivateComponent", true)]
   [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.DEFAULT, "K2BT_ConfirmDialog", true)]
   [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "K2BT_ModalWindow.OnClose", true)]
   [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2BT_ModalCancelled", true)]
   [MethodDef("UserWizardConfirm", MethodType_Enum.Custom, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
   [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.EXTERNAL, "K2BT_ConfirmDialog.OnCancelClicked", true)]
   [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.EXTERNAL, "K2BT_ConfirmDialog.OnOKClicked", true)]
   [MethodDef("RefreshPage", MethodType_Enum.Custom, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
   [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.EXTERNAL, "GlobalEvents.SELDAZO_WizardConfirm", true)]
   [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.EXTERNAL, "'ConfirmYes'", true)]
   [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.EXTERNAL, "'ConfirmNo'", true)]
   [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HIDDEN, "TrnContextAtt", false)]
   [VariableDef("TrnContext", VariableVisibilityType_Enum.HIDDEN, "TrnContext", false)]
   [VariableDef("GridStateKey", VariableVisibilityType_Enum.HIDDEN, "GridStateKey", true)]
   [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HIDDEN, "GridStateFilterValue", true)]
   [VariableDef("GridState", VariableVisibilityType_Enum.COMPUTE, "GridState", true)]
   [VariableDef("OutFile")]
   [VariableDef("Session")]
   [VariableDef("Guid")]
   [VariableDef("Message", VariableVisibilityType_Enum.HIDDEN, "Message", false)]
   [VariableDef("Window", VariableVisibilityType_Enum.HIDDEN, "Window", false)]
   [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HIDDEN, "ServerDateVariable", true)]
   [VariableDef("SavedGridView", VariableVisibilityType_Enum.HIDDEN, "SavedGridView", true)]
   [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HIDDEN, "WizardItemIndex", true)]
   [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.COMPUTE, "ControlsList", true)]
   [VariableDef("ActivityLogProperty")]
   [VariableDef("ActivityLogProperties")]
   [VariableDef("WizardData", VariableVisibilityType_Enum.HIDDEN, "WizardData", true)]
   [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HIDDEN, "ServerNowVariable", true)]
   [VariableDef("StepCompleted", VariableVisibilityType_Enum.HIDDEN, "WizardStepCompleted", true)]
   [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HIDDEN, "WizardItemInCollection", true)]
   [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HIDDEN, "WizardMainSDT", true)]
   [VariableDef("HttpRequest")]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HIDDEN, "ConfirmationRequired", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.COMPUTE, "ActivityListItem", true)]
   [VariableDef("AttributeName", VariableVisibilityType_Enum.HIDDEN, "AttributeName", true)]
   [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HIDDEN, "ControlsListItem", true)]
   [VariableDef("CurrentColumn", VariableVisibilityType_Enum.HIDDEN, "CurrentColumn", true)]
   [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.COMPUTE, "MultiRowCurrentIndex", true)]
   [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HIDDEN, "LineSeparatorControlsListItem", true)]
   [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.COMPUTE, "LineSeparatorControlsList", true)]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.COMPUTE, "ActivityList", true)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HIDDEN, "ConfirmMessage", true)]
   [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HIDDEN, "PopOverControlsItem", true)]
   [VariableDef("InCollection", VariableVisibilityType_Enum.COMPUTE, "InCollection", true)]
   [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HIDDEN, "PopOverSelectedUrl", true)]
   [VariableDef("FoundColumn", VariableVisibilityType_Enum.HIDDEN, "FoundColumn", true)]
   [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.COMPUTE, "ConfirmationSubId", true)]
   [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HIDDEN, "PopOverControls", true)]
   [VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN, "GridColumns", true)]
   [VariableDef("GridConfiguration", VariableVisibilityType_Enum.HIDDEN, "GridConfiguration", true)]
   public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
   {
      // Appends the code that each LayoutContent node below this one supplies for eventId, wrapped
      // in start and end marker comments that carry the layout's object name. Layouts that return
      // null or empty code are skipped. With no layouts or no code, sb is left untouched. For a
      // layout named L that returns X, the output is a blank line, then "//+ Code inherited form
      // layout L start", then X, then the matching "//-" end line.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Ignored by QA")]
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
      {
         // Declared outside the loop but overwritten at the top of every iteration, so no value
         // carries over from one layout to the next.
         string eventCode = null;
         foreach (LayoutContentNode layoutContentNode in base.SelectElements<LayoutContentNode>(@".//LayoutContent"))
         {
            eventCode = layoutContentNode.GetClassCode(eventId);
            if (String.IsNullOrEmpty(eventCode)) continue;
            sb.AppendLine();
            // These marker lines become comments inside the generated code. The "+"/"-" prefixes
            // pair each start with its end around one layout's block.
            sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContentNode.GetObjectName()));
            sb.AppendLine(eventCode);
            sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.GetObjectName()));
         }
      }
      // Emits the start-event setup in a fixed sequence. First come the server date and time
      // assignments, when a semantic date range filter is present. Then every filter's read code,
      // then every grid's state read code, and last a second pass over the filters for their name
      // items and items. Because of the two passes over SelectFilters, all filter read code and
      // grid state code precede any filter item code in the output.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Ignored by QA")]
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      void AppendStartEventFiltersAndGridInitializationCode(StringBuilder sb)
      {
         if (IncludesSemanticDateRangeFilter())
         {
            // With both properties set to their default names, these lines read
            // "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()" and "&ServerNowVariable =
            // SELDAZOGetCurrentDateTime.Udp()". Both lines are written together or not at all.
            sb.AppendLine(@"&" + GetPropertyValue(@"ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
            sb.AppendLine(@"&" + GetPropertyValue(@"ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
         }
         foreach (FiltersNode filtersNode in SelectFilters())
            filtersNode.AddFilterReadCode(sb);
         foreach (BaseGridNode grid in SelectGrids())
            grid.AddGridStateReadCode(sb);
         foreach (FiltersNode filtersNode in SelectFilters())
         {
            // Within each filter, name items are written before the items themselves.
            filtersNode.AddFilterNameitems(sb);
            filtersNode.AddFilterItems(sb);
         }
      }
      // For every grid that includes rows per page, emits a call that loads a stored rows-per-page
      // value, then an If block that falls back to the grid's default when nothing was loaded.
      // Example: grid Grid1, RowsPerPage property R, RowsPerPageLoaded property L and default 10
      // give: SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &R, &L), If not &L, &R = 10, EndIf,
      // and then Grid1.Rows = &R when the grid type allows it.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Ignored by QA")]
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
      {
         foreach (BaseGridNode b in SelectGrids())
         {
            // Grids without rows per page produce no lines at all, including no Rows assignment.
            if (!b.IncludesRowsPerPage()) continue;
            sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + b.GetPropertyValue("Grid") + "\", &" + b.GetPropertyValue("RowsPerPage") + ", &" + b.GetPropertyValue("RowsPerPageLoaded") + ")");
            sb.AppendLine("If not &" + b.GetPropertyValue("RowsPerPageLoaded"));
            sb.AppendLine(String.Format(@"&{0} = {1}", b.GetPropertyValue("RowsPerPage"), b.GridRowsPerPage()));
            sb.AppendLine("EndIf");
            // Written after EndIf, so the grid-settings variable receives whichever value ended up
            // in the rows-per-page variable, loaded or default. This needs both IsGridViewTable
            // and IncludesGridSettings.
            if (b.GetPropertyValue<bool>("IsGridViewTable") && b.IncludesGridSettings())
            {
               sb.AppendLine("&" + b.GetPropertyValue("GridSettingsRowsPerPage") + " = &" + b.GetPropertyValue("RowsPerPage"));
            }
            // Only WithBaseTable and SDTGrid grids get the Rows assignment. Other grid types stop
            // after the load and settings lines.
            if (b.GetGridType() != BaseGridNode.GridType_Enum.WithBaseTable && b.GetGridType() != BaseGridNode.GridType_Enum.SDTGrid) continue;
            sb.AppendLine(b.GetPropertyValue("Grid") + ".Rows = &" + b.GetPropertyValue("RowsPerPage"));
         }
      }
      // Appends start code for line-separator user controls only when the generator is
      // SELDAZOReactjs. Any other generator leaves sb unchanged. Unlike the ".//" paths used
      // elsewhere here, this selection path begins with "//".
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Ignored by QA")]
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
      {
         if (WebFormGenerator == WebFormGenerators_Enum.SELDAZOReactjs)
         {
            foreach (LineSeparatorNode lineSeparatorNode in base.SelectElements<LineSeparatorNode>("//LineSeparator"))
               lineSeparatorNode.AppendLineSeparatorUserControlStartCodeReactjs(sb);
         }
      }
      // Emits a "Do" call of each attribute group's UserSDTLoad routine into the refresh code.
      // This applies only to groups whose SDTName is not null and that have no SDTPanelLoadMethod.
      // The property value is appended verbatim after "Do ". An SDTName that is empty but not null
      // still qualifies.
      [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Ignored by QA")]
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
      {
         foreach (AttributesNode attributesNode in base.SelectElements<AttributesNode>(".//Attributes"))
         {
            if (attributesNode.SDTName != null)
            {
               // A group with a panel load method set gets no "Do" line here, even though it has
               // an SDT name.
               if (!String.IsNullOrEmpty(attributesNode.SDTPanelLoadMethod))
               {
                  continue;
               }
               sbRefresh.AppendLine("Do " + attributesNode.GetPropertyValue("UserSDTLoad"));
            }
         }
      }
   }
}
