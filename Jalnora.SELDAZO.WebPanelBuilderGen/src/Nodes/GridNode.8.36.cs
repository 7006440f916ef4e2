/*
 * Describes a grid placed on a web panel in the designer and produces generated source text for
 * it. The class attributes declare the controls, variables and events the grid owns. The refresh
 * methods append lines to a StringBuilder in a fixed order: sync the order-by control, hide or
 * show columns, set up conditional classes and filters, then fill the totals collection. Export
 * support is created lazily: an ExportObject and an ExportGenerator that shares it, and
 * GetObjectGenerators hands that generator out only until it reports the export as generated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper.ForEach;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // Each definition pairs a key with a name pattern containing {InternalName}, so every grid
   // instance gets its own set of controls, variables and events; the code below refers to them by
   // key through Name(...).
   [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
      InternalNameVisible = true,
      InternalNameDescription = "Name",
      CaptionProperties = "InternalName")]
   [ControlDef(
       Name = "GridFiltersUC",
       Type = ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "GridFiltersUC_{InternalName}")]
   [VariableDef(
       Name = "ErrorMesasge",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "ExcelErr_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "ExcelFileName",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "ExcelFileName_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "GridTotal",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridTotal_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "GridColumns",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridColumns_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "GridTotals",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridTotals_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "GridColumn",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridColumn_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [MethodDef(
       Name = "ExportEvent",
       Signature  =  "'Export_{InternalName}'",
       Type = MethodType_Enum.Event,
       Visibility = MethodVisibilityType_Enum.Private,
       HideMethodInRefactor = true)]
   [MethodDef(
       Name = "SwitchToGridView",
       Signature  =  "'ToggleContentView_{InternalName}'",
       Type = MethodType_Enum.Event,
       Visibility = MethodVisibilityType_Enum.Protected,
       HideMethodInRefactor = true)]
   [MethodDef(
       Name = "SelectColumns",
       Signature  =  "'E_SelectColumns({InternalName})'",
       Type = MethodType_Enum.Event,
       Visibility = MethodVisibilityType_Enum.Private,
       HideMethodInRefactor = true)]
   [MethodDef(
       Name = "OrderByUCClick",
       Signature  =  "OrderByUC_{InternalName}.OrderByChanged",
       Type = MethodType_Enum.Event,
       Visibility = MethodVisibilityType_Enum.Private,
       HideMethodInRefactor = true)]
   [ControlDef(
       Name = "GridTotalsUC",
       Type = ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "GridTotalsUC_{InternalName}")]
   [ControlDef(
       Name = "ColumnFilterSections",
       Type = ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "ColumnFilterSections_{InternalName}")]
   [ControlDef(
       Name = "SelectColumns",
       Type = ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "K2BSelectColumns{InternalName}")]
   [ControlDef(
       Name = "OrderByUC",
       Type=ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "OrderByUC_{InternalName}")]
   [VariableDef(
       Name = "SelectedOrderBy",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "SelectedOrderBy_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [VariableDef(
       Name = "GridOrder",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridOrder_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [ControlDef(
       Name = "ExportControl",
       Type = ControlType_Enum.UserControl,
       Visibility = ControlVisibilityType_Enum.ReadOnly,
       ClassNamePattern = "Export_{InternalName}")]
   [MethodDef(
       Name = "OnLineActivateSubroutine",
       Signature  =  "'U_OnLineActivate({InternalName})'",
       Type = MethodType_Enum.Subroutine,
       Visibility = MethodVisibilityType_Enum.Public,
       HideMethodInRefactor = true)]
   [MethodDef(
       Name = "HideShowColumns",
       Signature  =  "'E_HideShowColumns({InternalName})'",
       Type = MethodType_Enum.Subroutine,
       Visibility = MethodVisibilityType_Enum.Private,
       HideMethodInRefactor = true)]
   [VariableDef(
       Name = "GridOrders",
       Visibility = VariableVisibilityType_Enum.ReadOnly,
       NamePattern = "GridOrders_{InternalName}",
       ResetOnToolboxRecreation = true)]
   [MethodDef(
      Name = "OnLineActivateEvent",
      Signature = "{InternalName}.OnLineActivate",
      Type = MethodType_Enum.Event,
      Visibility = MethodVisibilityType_Enum.Private,
      HideMethodInRefactor = true)]
   public partial class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IGenerateObject, IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses, IGrid
   {
      // Creates the ExportObject on first use. InitializeExportObjects reuses the same field, so
      // the helper and the export generator share one ExportObject whichever of them is reached
      // first.
      public IBaseReportHelper ExportHelperCode
      {
         get
         {
            if (_exportObject == null)
            { _exportObject = new ExportObject(this); }
            return _exportObject;
         }
      }

      // Export code is produced only when the Export flag is set and the grid is in a supported
      // setup.
      public bool ShouldGenerateExport()
      {
         return Export && IsExportSupported();
      }

      public bool IsExportSupported()
      {
         // Requires the parent object to be a WebFormNode. Export is supported only with the
         // default web form generator and for grids with a base table or an inferred for-each.
         return (ParentObject as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum)
              && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
      }

      public IEnumerable<IObjectGenerator> GetObjectGenerators()
      {
         // Yields at most one generator. Nothing is yielded until the ExportGenerator property has
         // created it, and nothing once it has set ExportGenerated.
         if (_exportGenerator != null && !_exportGenerator.ExportGenerated) yield return _exportGenerator;
      }

      // The object must exist before the generator, because the generator's constructor receives
      // it.
      private void InitializeExportObjects()
      {
         if (_exportObject == null)
            _exportObject = new ExportObject(this);

         if (_exportGenerator == null)
            _exportGenerator = new ExportGenerator(this, _exportObject);
      }

      public ExportGenerator ExportGenerator
      {
         get
         {
            InitializeExportObjects();
            return _exportGenerator;
         }
      }

      #region Specific Grid Refresh Code

      internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
      {
         if (ShouldGenerateOrderByUserControl())
         {
            // Copies the current ordering into the order-by control's selected variable, so the
            // control shows the order in effect after a refresh.
            RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0} = &{1}", Name("SelectedOrderBy"), Name("OrderedBy"));
         }

         if (AllowRuntimeColumnSelection)
         {
            // Calls the HideShowColumns subroutine declared above, which applies the user's
            // runtime column choices on each refresh.
            RowGeneratorHelper.AppendLineIfEmpty(sb, string.Concat("Do ", Name("HideShowColumns")));
         }

         AppendConditionalRowClassesInitializationCode(sb);
         AppendGridFiltersUCInitializationCode(sb);
      }

      private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
      {
         GridColumnsNode cols = GetChildByType<GridColumnsNode>();

         if (HasConditionalRowOrCellClasses(cols))
         {
            // When the row-selection column is present, its header gets the style class from the
            // web panel designer settings.
            if (ShouldIncludeRowSelection())
            {
               RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.ColumnHeaderClass = ThemeClass:{1}", Name("ItemSelected"), ((FormDesignerPart)((ObjectNode)this).GetParentFormDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>().StyleClass);
            }

            // Columns are processed grouped by type (attributes, variables, SDT variables,
            // actions), not in their on-screen order. Attributes and variables share one helper,
            // while SDT variables and actions use the other.
            foreach (AttributeNode att in cols.GetChildrenByType<AttributeNode>())
               AppendAttributeOrVariableConditionalClassesInitCode(att, sb);
            
            foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
               AppendAttributeOrVariableConditionalClassesInitCode(var, sb);
            
            foreach (SDTVariableNode sdt in cols.GetChildrenByType<SDTVariableNode>())
               AppendConditionalClassesInitCode(sdt, sb);

            foreach (var action in cols.GetChildrenByType<ActionNode>())
               AppendConditionalClassesInitCode(action, sb);
         }
      }

      internal override void GenerateCheckAllCode(StringBuilder sb)
      {
         // TitleFormat 1 lets the column title below be rendered as markup rather than plain text.
         RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.TitleFormat = 1", Name("ItemSelected"));

         // The title is an HTML checkbox that calls checkallgrid with the selection variable's
         // name, so clicking it toggles every row. Its class attribute is left empty because {1}
         // receives string.Empty.
         RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", Name("ItemSelected"), string.Empty);
      }

      /// <summary>
      /// Generate the grid totals methods
      /// </summary>
      internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
      {
         // The base aggregation code is appended first, and the totals control is then bound to
         // this grid by its internal name.
         base.AppendGridRefreshAggregationSpecificCode(sb);

         RowGeneratorHelper.AppendLineIfEmpty(sb,"{0}.GridControlName = {1}.InternalName", Name("GridTotalsUC"), Name("Grid"));

         // Column indexes start at 1, or at 2 when a selection checkbox column comes first. For
         // example, with row selection and columns A (no aggregation) and B (Sum), B gets index 3;
         // without row selection it gets 2.
         int colIndex = (ShouldIncludeRowSelection())?2:1;
         GridColumnsNode cols = GetChildByType<GridColumnsNode>();
         // The totals collection is cleared so each refresh rebuilds it rather than appending
         // duplicates.
         RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.Clear()", Name("GridTotals"));
         // Lines are emitted only for IGridItem children whose aggregation is not No.
         foreach (var child in cols)
         {
            string typeStr = string.Empty;
            if (child is IGridItem)
            {
               if ((child as IGridItem).IncludeAggregation != IncludeAggregation_Enum.No)
               {
                  // Any aggregation other than No or Sum is captioned as an average.
                  if ((child as IGridItem).IncludeAggregation == IncludeAggregation_Enum.Sum)
                  { typeStr = "K2BT_ColumnAggregation_Sum"; }
                  else
                  { typeStr = "K2BT_ColumnAggregation_Average"; }

                  RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0} = new()", Name("GridTotal"));
                  RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.ColumnIndex = {1}", Name("GridTotal"), colIndex);
                  RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.Caption = \"{1}\"", Name("GridTotal"), typeStr);
                  // The displayed value is the item's own aggregation variable, converted with
                  // ToFormattedString.
                  RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.Value = &{1}.ToFormattedString()", Name("GridTotal"), (child as IGridItem).AggregationVariableName);
                  RowGeneratorHelper.AppendLineIfEmpty(sb, "&{0}.Add(&{1})", Name("GridTotals"), Name("GridTotal"));
               }
            }
            // The index advances for every child, including those without aggregation or not
            // implementing IGridItem, so indexes follow the children's positions.
            colIndex++;
         }
      }
      #endregion

      public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
      {
         // Adds nothing to the variables supplied by the base grid node.
         return base.GetVariables(varPart);
      }

      public string[] GetAvailableClasses()
      {
         // Splits the panel's AvailableStyles setting on commas without trimming, so "a, b" yields
         // "a" and " b", and an empty setting yields one empty entry. The Select returns each
         // entry unchanged.
         return ((FormDesignerPart)((ObjectNode)this).GetParentFormDesignerPart()).GetSettingsProperties<WebPanelDesignerSettings>().AvailableStyles.Split(new char[1]
           {
              ','
           }).Select(style => style).ToArray();
      }

      private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
      {
         // Row-level classes alone are enough to require initialization code.
         if (HasConditionalRowClasses())
            return true;

         // Otherwise looks for any attribute, variable or SDT variable column with a non-empty
         // conditional class list. Action columns are not checked here, so action classes are
         // initialized only when one of these other sources has classes.
         foreach (BaseDesignerNode node in cols)
         {
            if (node is AttributeNode && (node as AttributeNode).ConditionalClasses != null && !(node as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty()
               || node is VariableNode && (node as VariableNode).ConditionalClasses != null && !(node as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty()
               || node is SDTVariableNode && (node as SDTVariableNode).ConditionalClasses != null && !(node as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty() )
               return true;
         }

         return false;
      }

      private bool HasConditionalRowClasses()
      {
         // Both levels are checked for null before testing emptiness, so a missing definition
         // counts as having no row classes.
         return 
            ConditionalRowClasses != null &&
            ConditionalRowClasses.ConditionalClasses != null &&
            !ConditionalRowClasses.ConditionalClasses.IsEmpty();
      }

      #region IVariablesGenerator - Existe KBDOC SPEC

      // An order option counts only if it has a based-on object and its internal name exactly
      // matches a grid attribute or grid variable (Equals is case-sensitive).
      private bool ShouldGenerateOrderedBy(OrderOption or)
      {
         if (
            or.GetBasedOnObject() != null
            && (this.GridAttributes.Any(c => c.InternalName.Equals(or.InternalName))
               || this.GridVariables.Any(c => c.InternalName.Equals(or.InternalName))))
         {
            return true;
         }
         return false;
      }

      #endregion
   }
}
