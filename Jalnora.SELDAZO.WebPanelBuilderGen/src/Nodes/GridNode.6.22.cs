/*
 * Builds generated GeneXus text for one grid of a web panel. One part writes layout markup for
 * column filter sections around a grid filters user control. Another writes start-event code that
 * fills a collection variable describing each column that has filters. The remaining helpers
 * decide whether the filter and order-by user controls apply, by querying child nodes; a missing
 * child node counts as false. AppendGridStartEventCode extends the base class's start-event output
 * with order-by initialization, and the filter initialization writes nothing unless some column
 * has a filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Extensions;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.BusinessComponents;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Bases;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Categories;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CodeMethods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableApplicator;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.Udm.Framework.Fuse;
using Jalnora.Architecture.Common.Tools;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef declares a generated member whose name pattern
    // embeds {InternalName}. The keys passed below to GetControlName and GetVariableName include
    // ColumnFilterSections, GridFiltersUC, GridColumns and GridColumn, and all of them appear
    // among these declarations.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
                    InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "OrderByUC_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableDefAttribute.VariableVisibilityType.Hidden, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridTotal", VariableDefAttribute.VariableVisibilityType.Hidden, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "Export_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableDefAttribute.VariableVisibilityType.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableDefAttribute.VariableVisibilityType.Hidden, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableDefAttribute.VariableVisibilityType.Hidden, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableDefAttribute.VariableVisibilityType.Hidden, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableDefAttribute.VariableVisibilityType.Hidden, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableDefAttribute.VariableVisibilityType.Hidden, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableDefAttribute.VariableVisibilityType.Hidden, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "ExportToCsv_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlDefAttribute.ControlType.UserControl, ControlDefAttribute.ControlVisibilityType.Generated, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodDefAttribute.MethodType.HeaderCode, MethodDefAttribute.MethodVisibilityType.Internal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodDefAttribute.MethodType.HeaderCode, MethodDefAttribute.MethodVisibilityType.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodDefAttribute.MethodType.HeaderCode, MethodDefAttribute.MethodVisibilityType.Internal, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableDefAttribute.VariableVisibilityType.Hidden, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodDefAttribute.MethodType.HeaderCode, MethodDefAttribute.MethodVisibilityType.Other, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodDefAttribute.MethodType.Event, MethodDefAttribute.MethodVisibilityType.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public partial class GridNode :
        BaseGridNode,
        IVariablesGenerator,
        Common.IGrid,
        IStandardActionsSecurity,
        IGenerateObject
    {
        // Writes one outer filter section named after the ColumnFilterSections control. It holds
        // the grid filters user control, then one nested section per grid column that has at least
        // one column filter, and each nested section lists that column's filters. Sections are
        // closed in the reverse order of opening, so the output nests properly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendColumnFilterSections(StringBuilder sb)
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            // The outer section gets no CSS class (null), while each per-column section below gets
            // K2BT_GridColumnFilterSection.
            AppendLine(sb, GetFilterSectionStartTag(GetControlName("ColumnFilterSections"), null));
            AppendLine(sb);

            Dictionary<string, object> templateParameters = new Dictionary<string, object>();
            // The leading "&" turns the name into a variable reference in the generated code, so
            // the user control is bound to the GridColumns collection filled by
            // AppendGridFiltersUCInitializationCode.
            templateParameters["GridColumns"] = "&" + GetVariableName("GridColumns");
            AppendLine(sb, Common.Helpers.WebLayoutHelper.UserControl(((FormDesignerPart)Model).Model, GetControlName("GridFiltersUC"), "SELDAZOGridFilters", templateParameters));
            AppendLine(sb, Environment.NewLine);

            // Sections come out in the order GridItems yields the columns.
            foreach (IGridItem column in GridItems)
            {
                IEnumerable<VariableNode> columnFilters = filters.GetColumnFiltersForColumn(column);
                // Columns with no filters are skipped entirely, so no empty nested section is
                // emitted.
                if (!columnFilters.IsEmpty())
                {
                    AppendLine(sb);
                    AppendLine(sb, GetFilterSectionStartTag(column.GetFilterSectionInternalName(), "K2BT_GridColumnFilterSection"));

                    foreach (VariableNode filter in columnFilters)
                    {
                        AppendLine(sb);
                        AppendTextColumnFilter(filter, sb);
                        AppendLine(sb, Environment.NewLine);
                    }

                    // Closes this column's section before the next column's section opens.
                    AppendLine(sb, GetFilterSectionEndTag());
                    AppendLine(sb, Environment.NewLine);
                }
            }

            // Closes the outer section opened at the top; it has to stay the last line written.
            AppendLine(sb, GetFilterSectionEndTag());
        }

        // Returns false when the grid has no FiltersNode child, instead of failing on a null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GridContainsColumnFilters()
        {
            return GetChildByType<FiltersNode>()?.ContainsColumnFilters() ?? false;
        }

        // Counts an action as shown in the overflow menu unless its DisplayInOverflowMenu is
        // exactly "Never", so any other value qualifies. If the GridColumnsNode or its action list
        // is missing, the result is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsOverflowActionMenu()
        {
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionNode>()?.Any(a => a.DisplayInOverflowMenu != "Never") ?? false;
        }

        // True only when the grid columns node has at least one ActionGroupNode child; false if
        // the columns node is absent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsActionGroups()
        {
            return GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()?.Any() ?? false;
        }

        // Four gates run in order, and the first failing one returns false: order-by enabled on
        // the root form, the designer setting turned on, an OrdersNode present, and its
        // ShowOrderByUserControl flag set. After that, at least one order option must have an
        // attribute that matches a grid attribute or grid variable. For example, a grid ordered
        // only by an attribute that is not shown in the grid yields false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)Model).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orders = GetChildByType<OrdersNode>();

            // RootNode is cast with "as", so a root that is not a WebFormNode reaches
            // IsOrderByEnabled as null.
            if (!IsOrderByEnabled(Model.RootNode as WebFormNode))
            {
                return false;
            }
            if (!webPanelDesignerSettings.GenerateOrderByUserControl)
            {
                return false;
            }
            if (orders == null)
            {
                return false;
            }
            if (!orders.ShowOrderByUserControl)
            {
                return false;
            }

            // Options without an Attribute never match. Grid attributes are checked before
            // variables, and Any stops at the first match.
            return orders.GecyviLorptions().Any(or =>
            {
                if (or.Attribute == null)
                {
                    return false;
                }
                if (GridAttributes.Any(attribute => IsOrderedBy(attribute, or)))
                {
                    return true;
                }
                return GridVariables.Any(variable => IsOrderedBy(variable, or));
            });
        }

        // Order matters here: the base start-event code comes first, then a blank line, then the
        // order-by user control initialization.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            sb.AppendLine();
            AppendOrderByUCInitializationCode(sb);
        }

        // Emits code that points the filters control at the grid, creates an empty GridColumns
        // collection, and adds one GridColumn entry per filtered column. Each entry records the
        // column's filter section name, its index and whether it has an active filter.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
        {
            if (!GridContainsColumnFilters())
            {
                return;
            }

            // The FiltersNode is fetched again here. The guard above has already confirmed it
            // exists and holds column filters.
            FiltersNode filters = GetChildByType<FiltersNode>();
            AppendLine(sb, GetControlName("GridFiltersUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
            AppendLine(sb, "&" + GetVariableName("GridColumns") + " = new()");

            int i = 0;
            // AllNodes may include nodes that are not grid items; the Where below keeps only
            // IGridItem nodes that have filters.
            IEnumerable<BaseDesignerNode> gridColumns = GetChildByType<GridColumnsNode>().AllNodes;
            foreach (IGridItem gridItem in gridColumns.Where(node => node is IGridItem item && !filters.GetColumnFiltersForColumn(item).IsEmpty()))
            {
                // The counter is raised before use and only for filtered columns, so indexes start
                // at 1 and skip unfiltered columns. For example, with columns A, B and C where
                // only B and C have filters, B gets index 1 and C gets index 2.
                i++;
                AppendLine(sb, "&" + GetVariableName("GridColumn") + " = new()");
                // The section name is emitted with ".InternalName", so the generated code reads
                // the control's runtime name rather than a literal string.
                AppendLine(sb, "&" + GetVariableName("GridColumn") + ".ColumnFilterSectionInternalName = " + gridItem.GetFilterSectionInternalName() + ".InternalName");
                AppendLine(sb, string.Format("&{0}.GridColumnIndex = {1}", GetVariableName("GridColumn"), i));
                // The result of GetContainsColumnFiltersForColumn is concatenated through its
                // string form into the generated assignment.
                AppendLine(sb, "&" + GetVariableName("GridColumn") + ".ContainsActiveFilter = " + filters.GetContainsColumnFiltersForColumn(gridItem));
                // The entry is added only after all of its fields are set, and it is re-created
                // with new() at the start of each pass.
                AppendLine(sb, "&" + GetVariableName("GridColumns") + ".Add(&" + GetVariableName("GridColumn") + ")");
            }
        }
    }
}
