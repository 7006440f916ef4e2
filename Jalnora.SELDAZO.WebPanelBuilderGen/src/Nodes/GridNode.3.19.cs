/*
 * Generates code text for a grid node, covering a dynamic order-by user control and the event
 * handler bodies for export, import, column reordering and order-by changes.
 * ShouldGenerateOrderByUserControl is the shared gate: the start-event initialization and the
 * OrderByChanged handler both call it, so the handler is produced only when the control is
 * initialized. Each handler returns null when its feature is off. Each handler carries a
 * BaseDesignerNodeMethodImplementer attribute naming one of the MethodDef entries declared on the
 * class.
 */
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CssProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.DataProvider;
using Jalnora.SELDAZO.Common.ExtendedGrid;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Converters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Addins.BatchProcess;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // The control, variable and method definitions use name templates with an {InternalName}
   // placeholder. The generators below refer to them by their first argument, such as
   // "GridOrders", "GridOrder" or "OrderByUC", through WebPanelBuilderSDK.GetNodeVarName and
   // GetNodeControlName.
   [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
   [MethodDef("SwitchToGridView", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
   [MethodDef("ImportFromCsv", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
   [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
   [MethodDef("ExportToCsvEvent", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
   [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
   [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
   [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
   [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
   [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
   [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
   [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
   [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
   [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
   [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
   [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
   [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
   [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof (Icons),
      InternalNameVisible = true, InternalNameDescription = "Name",
      CaptionProperties = "InternalName",
      ManagesChildrenSet = true
   )]
   [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
   [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
   [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
   [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
   [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
   [MethodDef("ApplyGridConfiguration", MethodType_Enum.OnTime, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
   [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.OnTime, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
   [MethodDef("OnLineActivateSubroutine", MethodType_Enum.OnTime, MethodVisibilityType_Enum.HelperMethod, "'U_OnLineActivate({InternalName})'", true)]
   [MethodDef("OnLineActivateEvent", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
   [MethodDef("HideShowColumns", MethodType_Enum.OnTime, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
   [MethodDef("OrderByUCClick", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
   [MethodDef("ExportEvent", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
   [MethodDef("ColumnOrderChanged", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
   [MethodDef("SelectColumns", MethodType_Enum.DontPullCode, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
   
   public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator

   {
      // Returns true only when all of these hold: the parent form shows grid filters, the designer
      // settings enable dynamic orders, an enabled OrdersNode child exists, and at least one of
      // its options can be sorted on. Every other combination returns false.
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool ShouldGenerateOrderByUserControl()
      {
         WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
         OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
         if ((this.Parent as WebFormNode).GetGridWithFiltersShownSetting() && settings.UseDynamicOrders)
         {
            if (ordersNode != null && ordersNode.Enabled)
            {
               // An option counts when it has a FriendlyName and either its AttributeName equals
               // the name of a grid attribute or its VariableName equals the name of a grid
               // variable. The comparison is exact, so an option whose name carries a "-" prefix
               // matches only an entry with that same prefixed name.
               return ordersNode.GecyviLorptions().Any(or => or.FriendlyName != null && (this.GridAttributes.Any(anq => anq.Name == or.AttributeName) || this.GridVariables.Any(anr => anr.Name == or.VariableName)));
            }
         }
         return false;
      }      

      [MethodImpl(MethodImplOptions.NoInlining)]
      internal override void AppendGridStartEventCode(System.Text.StringBuilder sb)
      {
         // special place for the dynamic orders generation to be appended properly, before OnLoad so the GridOrders variable is ready to be used
         base.AppendGridStartEventCode(sb);
         sb.AppendLine();

         // Column order code is appended first and order-by initialization second, both after the
         // base start-event code and a blank separator line.
         AppendColumnOrderCode(sb);
         AppendOrderByUCInitializationCode(sb);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      void AppendOrderByUCInitializationCode(StringBuilder sb)
      {
         // Root nodes that report IsVersion2 get no order-by initialization at all, and nothing is
         // appended.
         if (!this.RootNode.IsVersion2())
         {
            if (ShouldGenerateOrderByUserControl())
            {
               // Binds the control to the grid by its InternalName. The emitted code then assigns
               // a new GridOrders collection, so the entries added below are appended to an empty
               // list on each run.
               sb.AppendLine(WebPanelBuilderSDK.GetNodeControlName(this, "OrderByUC") + ".GridControlName = " + WebPanelBuilderSDK.GetNodeControlName(this, "Grid") + ".InternalName");
               sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrders") + " = new()");

               // position advances only when a column emits an entry, so GridColumnIndex is a
               // 1-based count over sortable columns rather than over all column children.
               // Example: columns A (no options), B (ascending found) and C (descending found)
               // give B index 1 and C index 2.
               int position = 0;
               // Walks the children of the GridColumnsNode in their designer order, which fixes
               // the order of the emitted GridOrder entries.
               foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().Children)
               {
                  // -1 means no matching option. A child that is neither an AttributeNode nor a
                  // visible VariableNode keeps both values at -1 and is skipped.
                  int asc = -1;
                  int desc = -1;
                  if (child is AttributeNode)
                  {
                     AttributeNode att = child as AttributeNode;
                     // A descending order option is stored with the name prefixed by "-". The
                     // ascending and descending lookups therefore match different entries, and
                     // either may be missing. The emitted values are indexes into
                     // GecyviLorptions(), so the runtime relies on that list keeping the same
                     // order. FindIndex returns -1 when there is no match, and -1 is emitted as
                     // is.
                     asc = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == att.Name);
                     desc = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.AttributeName == ("-" + att.Name));
                  }
                  else if (child is VariableNode)
                  {
                     VariableNode var = child as VariableNode;
                     // Hidden variables produce no entry.
                     if (var.Visible)
                     {
                        // For variables, only options without a DescriptionVariableName can match,
                        // in both directions.
                        asc = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.VariableName == var.Name && or.DescriptionVariableName == null);
                        desc = this.GetChildByType<OrdersNode>().GecyviLorptions().FindIndex(or => or.VariableName == ("-" + var.Name) && or.DescriptionVariableName == null);
                     }
                  }
                  // One direction is enough to emit an entry, and the missing one is written as
                  // -1. Example: asc = 3 and desc = -1 emit AscendingOrder = 3 and DescendingOrder
                  // = -1.
                  if (asc != -1 || desc != -1)
                  {
                     position++;
                     // The emitted code reassigns the single GridOrder variable with new() before
                     // filling it, so each Add receives a fresh instance rather than the same
                     // object changed again.
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrder") + " = new()");
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrder") + ".AscendingOrder = " + asc);
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrder") + ".DescendingOrder = " + desc);
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrder") + ".GridColumnIndex = " + position);
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrders") + ".Add(&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridOrder") + ")");
                  }
               }
            }
         }
      }
   
      #region Import Export
      // The three import/export handlers differ only in the report type they pass to
      // GenerateReportEvent.
      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("ExportEvent")]
       public string GenerateExportEvent()
      {
         return this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.Export);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("ExportToCsvEvent")]
       public string GenerateExportToCsvEvent()
      {
         return this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.ExportToCsv);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("ImportFromCsv")]
      public string GenerateImportFromCsvEvent()
      {
         return this.GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes.ImportFromCsv);
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private string GenerateReportEvent(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
      {
         // Looks up the generator registered for the report type and casts it to
         // ImportExportGenerator. When that entry is null, no handler body is produced and null is
         // returned.
         ImportExportGenerator exportGenerator = (ImportExportGenerator)this.ExportGenerators[exportAction];
         if (exportGenerator != null)
         {
            return exportGenerator.GenerateReportEvent();
         }
         return null;
      }
   #endregion

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("ColumnOrderChanged")]
      public string GenerateColumnOrderChangedEvent()
      {
         // A body is produced only when the effective column reorder setting is
         // EnableColumnReorder. Any other value returns null.
         if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.EnableColumnReorder)
         {
            StringBuilder sb = new StringBuilder();
            // GeneratedColumnOrderChangedCode fills the builder, and its text is returned as is.
            GeneratedColumnOrderChangedCode(sb);
            return sb.ToString();
         }
         return null;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
      public string GenerateHeaderOrderByUCClickHandlerEvent()
      {
         // Uses the same gate as AppendOrderByUCInitializationCode, so this handler is produced
         // only for grids whose order-by control is also initialized.
         if (ShouldGenerateOrderByUserControl())
         {
            StringBuilder sb = new StringBuilder();               
            // Copies the order chosen in the control into OrderedBy. When grid settings and the
            // order-by UI are both generated, GridSettingsOrderedBy is then set from OrderedBy, so
            // the two variables hold the same value.
            sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "OrderedBy") + " = &" + WebPanelBuilderSDK.GetNodeVarName(this, "SelectedOrderBy"));
            if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
            {
               sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "GridSettingsOrderedBy") + " = &" + WebPanelBuilderSDK.GetNodeVarName(this, "OrderedBy"));
            }
            WebPanelDesignerSettings settings = GetSettingsProperties<WebPanelDesignerSettings>();
            // After the order changes, the grid must be reloaded. How that is done depends on the
            // grid type and on whether the pagination setting is "GoToFirstPage".
            switch (GridType)
            {
               case GridType_Enum.WithBaseTable:
               case GridType_Enum.SDTGrid:
                  // Base-table and SDT grids call FirstPage() to return to page one when
                  // GoToFirstPage is set. Otherwise they only call Refresh().
                  if (settings.GridPaginationType == "GoToFirstPage")
                  {
                     sb.AppendLine(WebPanelBuilderSDK.GetNodeControlName(this, "Grid") + ".FirstPage()");
                  } else
                  {
                     sb.AppendLine(WebPanelBuilderSDK.GetNodeControlName(this, "Grid") + ".Refresh()");
                  }
                  break;
               case GridType_Enum.Undefined:
               case GridType_Enum.DataProviderGrid:
               case GridType_Enum.WithoutBaseTable:
                  // Data-provider, without-base-table and undefined grids reset the CurrentPage
                  // variable to 1 when GoToFirstPage is set. They call Refresh() in both cases, so
                  // the grid is reloaded at the reset page.
                  if (settings.GridPaginationType == "GoToFirstPage")
                  {
                     sb.AppendLine("&" + WebPanelBuilderSDK.GetNodeVarName(this, "CurrentPage") + " = 1");
                  }
                  sb.AppendLine(WebPanelBuilderSDK.GetNodeControlName(this, "Grid") + ".Refresh()");
                  break;
               default:
                  // Any other grid type only calls Refresh(), with no page reset.
                  sb.AppendLine(WebPanelBuilderSDK.GetNodeControlName(this, "Grid") + ".Refresh()");
                  break;
            }
            return sb.ToString();
         }
         return null;
      }
   }
}
