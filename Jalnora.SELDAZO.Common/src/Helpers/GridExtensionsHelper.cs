/*
 * Writes lines of GeneXus-style code, as text, for a grid-extensions user control that sits beside
 * a grid: lines that bind the control to the grid, lines that build a metadata object describing
 * the grid's columns, lines for the column-reorder event, the variable definitions, and the
 * control's web-form markup. The initialization, metadata and variable-definition methods emit
 * nothing unless ShouldGenerateGridExtensionUC holds. The emitted metadata code reuses a single
 * column variable, column-group variable and action-group variable. Each entry is created with
 * new(), filled, then added to a collection, so the appended lines must stay in the order they are
 * written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class GridExtensionsHelper
    {
        /// <summary>
        /// Appends two assignments that point the extension control at the grid and its container
        /// by internal name, or nothing when the control is not generated.
        /// </summary>
        public static void AppendGridExtensionsInitializationCode(this IGrid grid, StringBuilder sb)
        {
            if (ShouldGenerateGridExtensionUC(grid))
            {                
                sb.AppendLine($"{grid.GetGridExtensionsUCControlName()}.GridControlName = {grid.ControlName}.InternalName");
                sb.AppendLine($"{grid.GetGridExtensionsUCControlName()}.GridContainerControlName = {grid.GridContainerControlName}.InternalName");
            }
        }

        /// <summary>
        /// Builds the whole metadata object in display order: an optional row-selection column, a
        /// detail-expand column when the overflow menu is on the left, each standard column, then a
        /// detail-expand column when the menu is on the right.
        /// </summary>
        public static void AppendLoadGridMetadataCode(this IGrid grid, StringBuilder sb, KBModel model)
        {
            if (ShouldGenerateGridExtensionUC(grid))
            {
                SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
                IFiltersComponent filters = grid.Filters;
                string gridColumnsDefStr = $"&{grid.GetGridMetadataVariableName()}";

                sb.AppendLine($"{gridColumnsDefStr} = new()");
                // The overflow position is read from the general settings and interpolated as its
                // enum member name, so it must match a member of K2BT_OverflowActionPosition.
                sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.OverflowActionPosition = K2BT_OverflowActionPosition.{Jalnora.SELDAZO.Common.Entities.OverflowMenuPositionProperty.Instance.GetValue(settings)}");
                // The row-selection column is named "var:" plus the multi-row selected variable,
                // and that same Name is stored as RowSelectionFlagColumnName. An order of -1 is
                // also what data columns keep when no order is found.
                if (grid.ShouldIncludeRowSelection())
                {
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()} = new()");
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.Name = !\"var:{grid.GetMultiRowItemSelectedVariableName()}\"");
                    sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.RowSelectionFlagColumnName = &{grid.GetGridMetadataColumnVariableName()}.Name");
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.FilterSectionInternalName = !\"\"");
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.ContainsActiveFilter = False");
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.AscendingOrder = -1");
                    sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.DescendingOrder = -1");
                    sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add(&{grid.GetGridMetadataColumnVariableName()})");
                }

                // When the detail web component exists, exactly one of this check or the one after
                // the loop adds the expand column, depending on Left or Right. Any other position
                // value adds none.
                if (grid.RowDetailWebComponentContainer.DetailWebComponent != null && settings.OverflowMenuPosition == OverflowMenuPositionEnum.Left)
                    AppendDetailExpandActionColumnMetadata(grid, sb, model);
                // Each column is matched by interface. A column of any other kind adds no
                // metadata.
                foreach (IStandardGridColumn node in grid.StandardGridContent.Columns)
                {
                    if (node is IStandardGridDataColumn)
                    {
                        grid.AppendGridColumnMetadataForDataColumn(sb, filters, node as IStandardGridDataColumn);
                    }
                    else if (node is IStandardGridActionColumn)
                    {
                        AppendGridColumnMetadataForActionNode(grid, sb, node as IStandardGridActionColumn);
                    }
                    else if (node is IStandardGridActionGroupColumn)
                    {
                        AppendGridColumnMetadataForActionGroupNode(grid, sb, node as IStandardGridActionGroupColumn);
                    }
                }

                if (grid.RowDetailWebComponentContainer.DetailWebComponent != null && settings.OverflowMenuPosition == OverflowMenuPositionEnum.Right)
                    AppendDetailExpandActionColumnMetadata(grid, sb, model);
            }
        }

        /// <summary>
        /// Adds one action column with the fixed name "action:K2BT_RowDetailExpand", no filter
        /// section and no sort orders.
        /// </summary>
        public static void AppendDetailExpandActionColumnMetadata(this IGrid grid, StringBuilder sb, KBModel model)
        {
            string gridColumnDefStr = $"&{grid.GetGridMetadataColumnVariableName()}";
            sb.AppendLine($"{gridColumnDefStr} = new()");
            sb.AppendLine($"{gridColumnDefStr}.Name = !\"action:K2BT_RowDetailExpand\"");
            sb.AppendLine($"{gridColumnDefStr}.FilterSectionInternalName = !\"\"");
            sb.AppendLine($"{gridColumnDefStr}.ContainsActiveFilter = False");
            sb.AppendLine($"{gridColumnDefStr}.AscendingOrder = -1");
            sb.AppendLine($"{gridColumnDefStr}.DescendingOrder = -1");
            sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add({gridColumnDefStr})");
        }

        /// <summary>
        /// Requires standard grid content and responsive generation, plus at least one feature that
        /// needs the control. For example, a responsive grid whose only extra is an aggregation
        /// qualifies, while a grid not generated as responsive never does.
        /// </summary>
        public static bool ShouldGenerateGridExtensionUC(this IGrid grid)
        {
            return grid.StandardGridContent != null && grid.IsGeneratingResponsive()
                &&
                (grid.ShouldGenerateOrderByUserControl()
                    || grid.GridContainsColumnFilters()
                    || grid.GridContainsAggregations()
                    || grid.ContainsActionGroups()
                    || grid.ContainsOverflowActionMenu()
                    || grid.GridContainsPillsInColumns()
                    || grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() != RuntimeColumnReorderValue.No
                    || grid.GridContainsRowDetailWebComponent());
        }

        /// <summary>
        /// Creates the action-group object with its caption, then adds one action column per member
        /// and registers each member's Name in MemberColumnNames. The group joins ActionGroups only
        /// after all its members; a group with no members is still added, with no columns.
        /// </summary>
        private static void AppendGridColumnMetadataForActionGroupNode(this IGrid grid,
            StringBuilder sb, IStandardGridActionGroupColumn node)
        {
            string gridColumnDefStr = $"&{grid.GetGridMetadataColumnVariableName()}";
            string actionGroupMetadataStr = $"&{grid.GetGridMetadataActionGroupVariableName()}";

            sb.AppendLine($"{actionGroupMetadataStr} = new()");
            sb.AppendLine($"{actionGroupMetadataStr}.Caption = \"{node.GetCaption()}\"");
            foreach (IStandardGridActionGroupMember memberNode in node.GetMemberActions())
            {
                sb.AppendLine($"{gridColumnDefStr} = new()");
                sb.AppendLine($"{gridColumnDefStr}.Name = !\"action:{memberNode.GetName()}\"");
                sb.AppendLine($"{actionGroupMetadataStr}.MemberColumnNames.Add({gridColumnDefStr}.Name)");
                sb.AppendLine($"{gridColumnDefStr}.FilterSectionInternalName = !\"\"");
                sb.AppendLine($"{gridColumnDefStr}.ContainsActiveFilter = False");
                sb.AppendLine($"{gridColumnDefStr}.AscendingOrder = -1");
                sb.AppendLine($"{gridColumnDefStr}.DescendingOrder = -1");
                sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add({gridColumnDefStr})");
            }
            sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.ActionGroups.Add({actionGroupMetadataStr})");
        }

        /// <summary>
        /// Adds one action column named "action:" plus the action name, with no filter section and
        /// both orders at -1.
        /// </summary>
        private static void AppendGridColumnMetadataForActionNode(this IGrid grid, StringBuilder sb, IStandardGridActionColumn node)
        {
            string gridColumnDefStr = $"&{grid.GetGridMetadataColumnVariableName()}";
            sb.AppendLine($"{gridColumnDefStr} = new()");
            sb.AppendLine($"{gridColumnDefStr}.Name = !\"action:{node.GetName()}\"");
            sb.AppendLine($"{gridColumnDefStr}.FilterSectionInternalName = !\"\"");
            sb.AppendLine($"{gridColumnDefStr}.ContainsActiveFilter = False");
            sb.AppendLine($"{gridColumnDefStr}.AscendingOrder = -1");
            sb.AppendLine($"{gridColumnDefStr}.DescendingOrder = -1");
            sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add({gridColumnDefStr})");
        }

        /// <summary>
        /// Returns a code expression for an aggregation caption, not the caption itself. Any value
        /// other than Sum picks the Average message. For example, Sum with no attribute gives
        /// "K2BT_ColumnAggregation_Sum" in quotes, and Average with an attribute named Amount gives
        /// format("K2BT_ColumnAggregation_AverageAggregateBy",Amount).
        /// </summary>
        public static string GetAggregationCaption(IncludeAggregation_Enum includeAggregationValue, Attribute aggregateByAtt)
        {
            if (aggregateByAtt == null)
            {
                return $"\"{(includeAggregationValue == IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average")}\"";
            }
            else
            {
                string messageId = includeAggregationValue == IncludeAggregation_Enum.Sum
                                    ? "K2BT_ColumnAggregation_SumAggregateBy"
                                    : "K2BT_ColumnAggregation_AverageAggregateBy";
                return $@"format(""{messageId}"",{aggregateByAtt.Name})";
            }
        }

        /// <summary>
        /// Emits one data column named "&lt;column type&gt;:&lt;name&gt;", its filter and
        /// aggregation links, its sort orders, and a column group holding only that column. When
        /// the item has pills, a second pill column follows.
        /// </summary>
        private static void AppendGridColumnMetadataForDataColumn(this IGrid grid, StringBuilder sb, IFiltersComponent fn, IStandardGridDataColumn iGridItem)
        {
            string gridColumnDefStr = $"&{grid.GetGridMetadataColumnVariableName()}";
            int ascendingOrder = -1;
            int descendingOrder = -1;
            sb.AppendLine($"{gridColumnDefStr} = new()");
            sb.AppendLine($"{gridColumnDefStr}.Name = !\"{iGridItem.GetColumnType()}:{iGridItem.GetName()}\"");
            // Orders are looked up only for attribute-based columns when an orders component
            // exists. Otherwise both stay at -1.
            if (grid.OrdersComponent != null && iGridItem.IsBasedOnAttribute())
            {
                ascendingOrder = grid.OrdersComponent.GetAscendingOrderAssociatedWithColumn(iGridItem);
                descendingOrder = grid.OrdersComponent.GetDescendingOrderAssociatedWithColumn(iGridItem);
            }

            // A filter section is linked only when a filters component was passed and it holds at
            // least one column filter for this column. ContainsActiveFilter then receives the
            // condition expression text from that component.
            if (fn != null && fn.GetColumnFiltersForColumn(iGridItem).Any())
            {
                sb.AppendLine($"{gridColumnDefStr}.FilterSectionInternalName = {iGridItem.GetColumnFiltersSectionControlName()}.InternalName");
                sb.AppendLine($"{gridColumnDefStr}.ContainsActiveFilter = {fn.GetContainsActiveFilterConditionForColumn(iGridItem)}");
            }
            else
            {
                sb.AppendLine($"{gridColumnDefStr}.FilterSectionInternalName = !\"\"");
                sb.AppendLine($"{gridColumnDefStr}.ContainsActiveFilter = False");
            }

            // Aggregations are linked for any IncludeAggregation value other than No.
            if (iGridItem.IncludeAggregation != IncludeAggregation_Enum.No)
            {
                sb.AppendLine($"{gridColumnDefStr}.Aggregations = &{iGridItem.AggregationCollectionVariableName}");
            }

            sb.AppendLine($"{gridColumnDefStr}.AscendingOrder = {ascendingOrder}");
            sb.AppendLine($"{gridColumnDefStr}.DescendingOrder = {descendingOrder}");
            sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add({gridColumnDefStr})");
            
            // Every data column gets its own single-member group. CanBeMoved is True only for Yes,
            // so any other reorder value interpolates as False.
            sb.AppendLine($"&{grid.GetMetadataColumnGroupVariableName()} = new()");
            sb.AppendLine($"&{grid.GetMetadataColumnGroupVariableName()}.CanBeMoved = {grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes}");
            sb.AppendLine($"&{grid.GetMetadataColumnGroupVariableName()}.MemberColumnNames.Add({gridColumnDefStr}.Name)");
            sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.ColumnGroups.Add(&{grid.GetMetadataColumnGroupVariableName()})");

            // has Pills
            IDataItemWithPills idataWithPills = iGridItem as IDataItemWithPills;
            // Sets the pill column name and ShowPillsOnly on the current column variable, then
            // reuses that variable for a new column with the same "PillColumn:" name and adds it.
            // The two name strings must stay identical.
            if (idataWithPills != null && DataItemWithPillsHelper.HasPills(idataWithPills))
            {
                sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.PillColumnName = !\"PillColumn:{idataWithPills.PillsColumnVariableName}\"");
                sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.ShowPillsOnly = {idataWithPills.ShowPillsOnly}");
                sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()} = new()");
                sb.AppendLine($"&{grid.GetGridMetadataColumnVariableName()}.Name = !\"PillColumn:{idataWithPills.PillsColumnVariableName}\"");
                sb.AppendLine($"&{grid.GetGridMetadataVariableName()}.Columns.Add({gridColumnDefStr})");
            }
        }

        /// <summary>
        /// Only when runtime reordering is Yes: loads the saved configuration for this program and
        /// grid control, replaces its GridColumnsOrder with the order chosen in the control, and
        /// saves it back. Loading first means the save writes the loaded configuration with only
        /// the column order replaced.
        /// </summary>
        public static void AppendColumnOrderChangedEventCode(this IGrid grid, StringBuilder sb)
        {
            if (grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                sb.AppendLine($@"K2BLoadGridConfiguration.Call(&Pgmname, !""{grid.ControlName}"", &{grid.GetGridConfigurationVariableName()})");
                sb.AppendLine($@"&{grid.GetGridConfigurationVariableName()}.GridColumnsOrder = &{grid.GetUserControlSelectedColumnOrderVariableName()}");
                sb.AppendLine($@"K2BSaveGridConfiguration.Call(&Pgmname, !""{grid.ControlName}"", &{grid.GetGridConfigurationVariableName()}, true)");
            }
        }
        
        /// <summary>
        /// A lazy iterator that yields nothing when the control is not generated. Otherwise it
        /// yields the metadata, column and column-group variables, plus an action-group variable
        /// only if some column is an action group, and the selected-order variable only for reorder
        /// Yes.
        /// </summary>
        public static IEnumerable<VariableDefinition> DefineGridMetadataVariables(this IGrid grid, KBModel model)
        {
            if (ShouldGenerateGridExtensionUC(grid))
            {
                yield return new VariableDefinition(VariableIds.GridMetadata) { SdtType = "K2BT_ExtendedGridMetadata" };
                yield return new VariableDefinition(VariableIds.GridMetadataColumn) { SdtType = "K2BT_ExtendedGridMetadata.Column" };
                yield return new VariableDefinition(VariableIds.GridMetadataColumnGroup) { SdtType = "K2BT_ExtendedGridMetadata.ColumnGroup" };
                if (grid.StandardGridContent.Columns.Any(c => c is IStandardGridActionGroupColumn))
                {
                    yield return new VariableDefinition(VariableIds.GridMetadataActionGroup) { SdtType = "K2BT_ExtendedGridMetadata.ActionGroup" };
                }

                if (grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
                {
                    yield return GetSelectedColumnOrderVariable(model);
                }
            }
        }

        /// <summary>
        /// A collection variable whose items use the GeneXus.ObjectName domain, holding column
        /// names in the order the user chose.
        /// </summary>
        private static VariableDefinition GetSelectedColumnOrderVariable(KBModel model)
        {
            return new VariableDefinition(VariableIds.SelectedColumnOrder)
            {
                Domain = Domain.Get(model, new QualifiedName("GeneXus.ObjectName")),
                IsCollection = true
            };            
        }

        /// <summary>
        /// Adds the selected-order collection together with a single item variable of the same
        /// domain.
        /// </summary>
        internal static void AddSelectedColumnOrderVariable(List<VariableDefinition> variables, KBModel model)
        {
            variables.Add(GetSelectedColumnOrderVariable(model));
            variables.Add(new VariableDefinition(VariableIds.SelectedColumnOrderItem)
            {
                Domain = Domain.Get(model, new QualifiedName("GeneXus.ObjectName")),
                IsCollection = false
            });
        }

        /// <summary>
        /// Always passes the metadata variable to the K2BGridExtensions control. It adds
        /// SelectedOrderBy, SelectedColumnOrder and ShowColumnFiltersInFilterRow only when their
        /// conditions hold; the keys are distinct, so each Add succeeds.
        /// </summary>
        public static void AppendGridExtensionUCWebForm(this IGrid grid, StringBuilder sb)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                {VariableIds.GridMetadata, $"&{grid.GetGridMetadataVariableName()}"}
            };
            if (grid.ShouldGenerateOrderByUserControl())
            {
                parameters.Add("SelectedOrderBy", $"&{grid.GetUserControlSelectedOrderByVariableName()}");
            }
            if (grid.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
            {
                parameters.Add(VariableIds.SelectedColumnOrder, $"&{grid.GetUserControlSelectedColumnOrderVariableName()}");
            }

            SELDAZOGeneralSettings gs = SELDAZOGeneralSettings.Get(grid.Form.Model);
            if (PropertyDefinitions.GeneralSettings.ColumnFiltersPositionProperty.Instance.GetValue(gs) == PropertyDefinitions.GeneralSettings.ColumnFiltersPosition.FilterRow)
            {
                parameters.Add("ShowColumnFiltersInFilterRow", true);
            }

            sb.Append(WebLayoutHelper.UserControl(
                grid.Form.Model,
                grid.GetGridExtensionsUCControlName(),
                "K2BGridExtensions",
                parameters
            ));
        }

        /// <summary>
        /// Fixed control identifier for the extension control.
        /// </summary>
        public static class ControlIds
        {
            public const string GridExtensionsUC = "ExtendedGridUC";
        }

        /// <summary>
        /// Identifiers used both for variable definitions and as parameter keys of the extension
        /// control.
        /// </summary>
        public static class VariableIds
        {
            public const string GridMetadata = "GridMetadata";
            public const string GridMetadataColumn = "GridMetadataColumn";
            public const string GridMetadataActionGroup = "GridMetadataActionGroup";
            public const string GridMetadataColumnGroup = "GridMetadataColumnGroup";
            public const string SelectedColumnOrder = "SelectedColumnOrder";
            public const string SelectedColumnOrderItem = "SelectedColumnOrderItem";
        }
    }
}
