/*
 * Generates the event and refresh code for a grid node on a web form, as text lines added to a
 * StringBuilder and built from the node's declared variables, controls and columns. The refresh
 * path emits order-by sync, column visibility, conditional row and cell class setup and filter
 * initialization in a fixed order. The aggregation path rebuilds a totals collection with one
 * entry per aggregated column, placed by its position in the grid. Export support lazily builds
 * one shared ExportObject and an ExportGenerator that uses it, and exposes that generator through
 * GetObjectGenerators.
 */
using Jalnora.Architecture.Common.Types;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declared variable, control and method name uses the {InternalName} template, so two
    // grids on the same form get distinct names.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.LOCAL, "GridOrder_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.LOCAL, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.LOCAL, "GridTotals_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.LOCAL, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.LOCAL, "GridOrders_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.LOCAL, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.LOCAL, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.LOCAL, "GridColumns_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.LOCAL, "ExcelFileName_{InternalName}", true)]

    [ControlDef("OrderByUC", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "ColumnFilterSections_{InternalName}", false)]

    [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.LOCAL, "'Export_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.ACTIONADDED, MethodVisibilityType_Enum.LOCAL, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.ACTIONADDED, MethodVisibilityType_Enum.PUBLIC, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.LOCAL, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.LOCAL_ALL, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.LOCAL, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.LOCAL, "'E_SelectColumns({InternalName})'", true)]

    [ControlDef("SelectColumns", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "SELDAZOSelectColumns{InternalName}", false)]

    [ControlDef("ExportControl", ControlType_Enum.WEBCONTROL, ControlVisibilityType_Enum.LOCAL, "Export_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region Private Methods

        // Returns true as soon as the grid has row classes, so columns are scanned only when it
        // has none; any one column with a non-empty conditional class set is enough.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            {
                if (!this.HasConditionalRowClasses())
                {
                    foreach (var node in cols.Children)
                    {                        
                        // Variable columns bound neither to an attribute nor to a variable
                        // reference are skipped before the class checks.
                        if (node is VariableNode && ((node as VariableNode).Type != VariableType_Enum.Attribute || (node as VariableNode).Attribute == null) && ((VariableNode)node).VariableReference == null)
                            continue;
                        if (node is AttributeNode && (node as AttributeNode) != null && ((AttributeNode)node).ConditionalClass != null && ((AttributeNode)node).ConditionalClass.ConditionalClasses != null && !((AttributeNode)node).ConditionalClass.ConditionalClasses.IsEmpty())
                        {
                            return true;
                        }
                        if (node is SDTVariableNode && (node as SDTVariableNode) != null && ((SDTVariableNode)node).ConditionalClasses != null && !((SDTVariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                            return true;
                        if (node is VariableNode && (node as VariableNode) != null && ((VariableNode)node).ConditionalClass != null && ((VariableNode)node).ConditionalClass.ConditionalClasses != null && !((VariableNode)node).ConditionalClass.ConditionalClasses.IsEmpty())
                            return true;
                    }
                    return false;
                }
                return true;
            }
        }

        // All three levels must be present and the class list non-empty; a null at any level
        // counts as having no row classes.
        private bool HasConditionalRowClasses()
        {
            return this.ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }


        #endregion



        #region Protected Methods

        // The emitted lines keep this order: the selected order is copied from the current
        // ordering, then column visibility is applied, then row and cell classes, then the filters
        // control.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (this.ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(StringUtil.Format("&{0} = &{1}", this.Get("SelectedOrderBy"), this.Get("OrderedBy")));
            }

            if (GetAllowRuntimeColumnSelectionValue())
            {
                sb.AppendLine("Do " + this.Evaluate("HideShowColumns"));
            }

            this.AppendConditionalRowClassesInitializationCode(sb);

            this.AppendGridFiltersUCInitializationCode(sb);
        }

        // Writes nothing when neither the grid nor any of its columns has conditional classes.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode grdCols = GetChildByType<GridColumnsNode>();

            if (!this.HasConditionalRowOrCellClasses(grdCols))
            {
                return;
            }

            // With row selection on, the selection column gets the designer's default header class
            // from the web panel settings.
            if (this.ShouldIncludeRowSelection())
            {
                    sb.AppendLine(StringUtil.Format("&{0}.ColumnHeaderClass = ThemeClass:{1}",
                                this.Get("ItemSelected"),
                                this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultGridHeaderClass));
            }

            // Code is written grouped by node type (attributes, variables, SDT variables, then
            // actions), not in the columns' display order.
            foreach (AttributeNode variable in grdCols.GetChildrenByType<AttributeNode>())
            {
                this.AppendConditionalVariableCode(variable, sb);
            }

            foreach (VariableNode variable in grdCols.GetChildrenByType<VariableNode>())
            {
                this.AppendConditionalVariableCode(variable, sb);
            }

            foreach (SDTVariableNode variable in grdCols.GetChildrenByType<SDTVariableNode>())
            {
                this.AppendConditionalVariableCode(variable, sb);
            }

            foreach (ActionNode gridAction in grdCols.GetChildrenByType<ActionNode>())
            {
                this.AppendSelectItemCode(gridAction, sb);
            }
        }



        // The selection column's title is switched to a format that shows markup, then set to a
        // check-all checkbox that passes the selection variable's name to checkallgrid; the class
        // attribute is left empty.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(StringUtil.Format("&{0}.TitleFormat = 1", this.Get("ItemSelected")));
            sb.AppendLine(StringUtil.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.Get("ItemSelected"), string.Empty));
        }

        // The base code runs first, then the totals control is bound to this grid by name and the
        // totals collection is refilled.
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);

            sb.AppendLine(StringUtil.Format("{0}.GridControlName = {1}.InternalName", this.Get("GridTotalsUC"), this.Get("Grid")));

            // The collection is cleared first because each refresh adds every entry again; without
            // it, totals would pile up.
            sb.AppendLine(StringUtil.Format("&{0}.Clear()", this.Get("GridTotals")));

            // Column indexes start after the selection column when it exists. Example: with row
            // selection and columns [A: None, B: Sum], A takes index 2 and is skipped, B gets
            // ColumnIndex 3, and index ends at 4.
            int index = this.ShouldIncludeRowSelection() ? 2 : 1;

            // Every child moves the index forward, including children that are not grid items, so
            // indexes follow the column order.
            foreach (BaseDesignerNode col in this.GetChildByType<GridColumnsNode>().Children)
            {
                if (col is IGridItem)
                {
                    if ((col as IGridItem).Aggregation == IncludeAggregation_Enum.None)
                    {
                        // The index moves forward here because continue skips the increment at the
                        // end of the loop.
                        index++;
                        continue;
                    }

                    // Sum keeps the sum caption; any other aggregation that is not None gets the
                    // average caption.
                    string captionToShow = "K2BT_ColumnAggregation_Sum";

                    if ((col as IGridItem).Aggregation != IncludeAggregation_Enum.Sum)
                    {
                        captionToShow = "K2BT_ColumnAggregation_Average";
                    }

                    sb.AppendLine(StringUtil.Format("&{0} = new()", this.Get("GridTotal")));
                    sb.AppendLine(StringUtil.Format("&{0}.ColumnIndex = {1}", this.Get("GridTotal"), index));
                    sb.AppendLine(StringUtil.Format("&{0}.Caption = \"{1}\"", this.Get("GridTotal"), captionToShow));
                    // The value is the column's aggregation variable as a formatted string.
                    sb.AppendLine(StringUtil.Format("&{0}.Value = &{1}.ToFormattedString()", this.Get("GridTotal"), (col as IGridItem).AggregationVariableName));
                    sb.AppendLine(StringUtil.Format("&{0}.Add(&{1})", this.Get("GridTotals"), this.Get("GridTotal")));
                }

                index++;
            }
        }

        #endregion



        #region Overriden Methods

        /// <summary>
        /// Gets the collection of variables this part
        /// </summary>
        /// <param name="varPart"></param>
        /// <returns></returns>
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Adds nothing to the base variables; the override only passes the call through.
            return base.GetVariables(varPart);
        }

        protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            return base.GetRuntimeColumnSelectionColumns();
        }

        #endregion



        #region Public Properties

        // Creates the export object on first read and caches it in the same field
        // InitializeExportObjects uses, so the generator and this property share one instance
        // whichever is read first.
        public IBaseReportHelper ExportHelperCode
        {
            get
            {
                if (_exportObject == null)
                {
                    _exportObject = new ExportObject(this);
                }

                return _exportObject;
            }
        }

        public bool ShouldGenerateExport()
        {
            // Export needs the Export setting and a supported form and grid type.
            return Export && IsExportSupported();
        }

        public bool IsExportSupported()
        {
            // Supported only when the owning form is generated as a web panel and the grid has a
            // base table or is WithoutBaseTableForEachInfered.
            return (WebFormNode.GetWebFormGenerator(((WebFormNode)GetFormNode(this))) == WebFormGenerators_Enum.WebPanel) && (GridType == BaseGridNode.GridType_Enum.WithBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
        }

        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Reading ExportGenerator creates the export objects if needed, so the list always
            // holds exactly one generator.
            return new List<IObjectGenerator> { ExportGenerator };
        }


        // Each object is created only once; the generator gets the same export object that
        // ExportHelperCode returns.
        private void InitializeExportObjects()
        {
            if (_exportObject == null)
            {
                _exportObject = new ExportObject(this);
            }

            if (_exportGenerator == null)
            {
                _exportGenerator = new ExportGenerator(this, _exportObject);
            }
        }

        public ExportGenerator ExportGenerator
        {
            get
            {
                InitializeExportObjects();

                return _exportGenerator;
            }
        }



        #endregion

        // A null identifier returns false without a scan; otherwise it matches, ignoring case, any
        // grid attribute or grid variable with that name.
        private bool IsOrderOptionInGrid(OrderOption or)
        {
            return or.OrderByIdentifier != null &&
                   (this.GridAttributes.Any(attribute => attribute.Name.EqualsIgnoreCase(or.OrderByIdentifier)) ||
                    this.GridVariables.Any(variable => variable.Name.EqualsIgnoreCase(or.OrderByIdentifier)));
        }
    }
}
