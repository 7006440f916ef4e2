/*
 * Emits source-code lines as text for one grid node: refresh-time setup, column aggregation
 * totals, a legacy check-all header and the variables the grid needs. It also creates the export
 * helper and export generator lazily. The generation methods append statements to a shared
 * StringBuilder through Append, in a fixed order. Variable, control and method names are resolved
 * per grid through GetVariableName, GetControlName and CallMethodString. Export objects are cached
 * in fields, so the export property, the generator property and GetObjectGenerators share one
 * ExportObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ControlledByProperty;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SearchActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Gen;
using Jalnora.SELDAZO.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GUI;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Common.Convert;
using Jalnora.SELDAZO.Common.Util.Convert;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.ControlsFramework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Support.Forms;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.Architecture.Common.Projects;
using Jalnora.SELDAZO.ObjectDesigner.Manager;
using Jalnora.SELDAZO.Common.TextWriter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.SearchActions;
using Jalnora.SELDAZO.ObjectDesigner.WebFormHelpers;
using Convert = Jalnora.SELDAZO.Common.Util.Convert.Convert;
using Jalnora.SELDAZO.ObjectDesigner.WorkWithDevices;
using Jalnora.Genexus.Common.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declaration pairs a key, used by the lookups below, with a name template containing
    // {InternalName}, so two grids on one form get distinct names.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Web, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Web, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Web, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Web, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Web, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Web, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Web, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Web, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Web, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Backend, MethodVisibilityType_Enum.Web, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Backend, MethodVisibilityType_Enum.Backend, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Web, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Web, ControlVisibilityType_Enum.Web, "SELDAZOSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region private methods

        // Returns true when row-level classes exist, or when at least one attribute,
        // non-transparent variable or SDT-variable column has a non-null, non-empty
        // ConditionalClasses list. Other column kinds are not inspected here. The loop stops at
        // the first match.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            // Row classes alone are enough, so the column scan is skipped in that case.
            if (HasConditionalRowClasses())
                return true;
            foreach (BaseDesignerNode col in cols.Children)
            {
                if (col is AttributeNode && (col as AttributeNode).ConditionalClasses != null && !(col as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()) return true;
                if (col is VariableNode && !(col as VariableNode).IsTransparent && (col as VariableNode).ConditionalClasses != null && !(col as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()) return true;
                if (col is SDTVariableNode && (col as SDTVariableNode).ConditionalClasses != null && !(col as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()) return true;
            }
            return false;
        }

        // Checks both the wrapper and its inner list for null before testing emptiness, so a
        // missing setting counts as no row classes.
        private bool HasConditionalRowClasses()
        {
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && (!ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>());
        }

        #endregion

        #region generation methods

        // Adds this grid's own statements to the refresh code, in this order: sync the order-by
        // control, hide/show columns, conditional classes, then filter control setup.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // Copies the current OrderedBy value into the SelectedOrderBy variable so the order-by
            // control shows the active ordering.
            if (ShouldGenerateOrderByUserControl())
                Append(sb, "&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("OrderedBy"));
            // Emits a Do call to the HideShowColumns subroutine only when runtime column selection
            // is allowed.
            if (GetAllowRuntimeColumnSelectionValue())
                Append(sb, "Do " + this.CallMethodString("HideShowColumns"));
            AppendConditionalRowClassesInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        // Emits conditional CSS class code for the grid's columns, or nothing at all when neither
        // the rows nor any checked column has conditional classes.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            var columns = GetChildByType<GridColumnsNode>();
            if (!HasConditionalRowOrCellClasses(columns))
                return;
            // With row selection on, the selection column's header gets the designer's read-only
            // CSS class as a ThemeClass literal.
            if (ShouldIncludeRowSelection())
                Append(sb, "&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ReadonlyCssClass));
            // Columns are processed grouped by node type: all attributes, then variables, SDT
            // variables and actions. The emitted code therefore follows type order, not column
            // order.
            foreach (AttributeNode node in columns.GetChildrenByType<AttributeNode>())
            {
                AppendConditionalClassesCode(node, sb);
            }
            foreach (VariableNode node in columns.GetChildrenByType<VariableNode>())
            {
                AppendConditionalClassesCode(node, sb);
            }
            foreach (SDTVariableNode node in columns.GetChildrenByType<SDTVariableNode>())
            {
                AppendConditionalClassesCode(node, sb);
            }
            foreach (ActionNode node in columns.GetChildrenByType<ActionNode>())
            {
                AppendConditionalClassesCode(node, sb);
            }
        }

        // Emits two statements for the ItemSelected column: TitleFormat = 1, then a Title holding
        // an HTML checkbox. Its onClick calls checkallgrid with the quoted ItemSelected variable
        // name. The same name fills both {0} placeholders, and {1} fills the class attribute.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            Append(sb, "&{0}.TitleFormat = 1".FormatWith(this.GetVariableName("ItemSelected")));
            Append(sb, "&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".FormatWith(this.GetVariableName("ItemSelected"), string.Empty));
        }

        // Runs the base aggregation code first. It then binds the totals control to the grid
        // control's InternalName and clears the totals collection before refilling it.
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);
            Append(sb, this.GetControlName("GridTotalsUC") + ".GridControlName = " + this.GetControlName("Grid") + ".InternalName");
            Append(sb, "&" + this.GetVariableName("GridTotals") + ".Clear()");
            // Column indexes are one-based. Position 1 belongs to the row-selection column when
            // present, so data columns then start at 2.
            int columnIdx = 1;
            if (ShouldIncludeRowSelection())
                columnIdx = 2;
            foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
            {
                // Only IGridItem children with an aggregation other than NoAggregation produce a
                // total. Sum maps to the Sum caption, and every other aggregation value maps to
                // Average.
                if (node is IGridItem && (node as IGridItem).IncludeAggregation != IncludeAggregation_Enum.NoAggregation)
                {
                    string aggregation;
                    if ((node as IGridItem).IncludeAggregation == IncludeAggregation_Enum.Sum)
                        aggregation = "K2BT_ColumnAggregation_Sum";
                    else
                        aggregation = "K2BT_ColumnAggregation_Average";
                    // Each total is built in a fresh object with its column index, caption, and
                    // the column variable formatted as a string, then added to the collection.
                    Append(sb, "&" + this.GetVariableName("GridTotal") + " = new()");
                    Append(sb, "&{0}.ColumnIndex = {1}".FormatWith(this.GetVariableName("GridTotal"), columnIdx));
                    Append(sb, "&" + this.GetVariableName("GridTotal") + ".Caption = \"" + aggregation + "\"");
                    Append(sb, "&" + this.GetVariableName("GridTotal") + ".Value = &" + (node as IGridItem).Variable + ".ToFormattedString()");
                    Append(sb, "&" + this.GetVariableName("GridTotals") + ".Add(&" + this.GetVariableName("GridTotal") + ")");
                }
                // The index advances for every child, including non-aggregated and non-IGridItem
                // nodes, so it stays aligned with column positions. Example: row selection on,
                // children [A (none), B (Sum)] gives B ColumnIndex 3.
                columnIdx++;
            }
        }

        #endregion

        #region GetVariables

        // Yields the base variables first, then one variable per grid attribute and one per grid
        // variable, lazily as the caller enumerates.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (FormVariable v in base.GetVariables(varPart))
            {
                yield return v;
            }
            foreach (GridAttributeNode variable in GridAttributes)
            {
                // Attribute variables take their type from TypeString and their name from
                // PatternName, and have no class name.
                yield return new FormVariable(variable.TypeString, variable.PatternName, null, null, false, false, 0, 0, true);
            }
            foreach (GridVariableNode variable in GridVariables)
            {
                // Grid variables take their type, name and ClassName directly from the node.
                yield return new FormVariable(variable.Type, variable.Name, variable.ClassName, null, false, false, 0, 0, true);
            }
        }

        #endregion

        #region IExportableGrid

        // Creates the ExportObject on first access and returns the same instance afterwards.
        // InitializeExportObjects fills the same field, so both paths share one object.
        public IBaseReportHelper ExportHelperCode
        {
            get 
            {
                if (_exportObject == null)
                    _exportObject = new ExportObject(this);
                return _exportObject; 
            }
        }

        // Requires both the Export setting and a supported configuration.
        public bool ShouldGenerateExport()
        {
            return Export && IsExportSupported();
        }

        // Export is supported only when the root form's generator is Web and the grid type is
        // WithBaseTable or WithoutBaseTableForEachInfered.
        public bool IsExportSupported()
        {
            return ((FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Web) && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }
        #endregion

        #region IObjectGeneratorsContainer Members

        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Uses the cached generator if the ExportGenerator property has already created it.
            // Otherwise it builds a new, uncached generator on each call, but over the shared
            // ExportObject.
            foreach (IObjectGenerator generator in _exportGenerator != null ? _exportGenerator.GetObjectGenerators() : new ExportGenerator(this, ExportHelperCode).GetObjectGenerators())
            {
                yield return generator;
            }
        }

        #endregion

        #region ExportGenerator

        // Creates the ExportObject before the generator, because the generator is constructed from
        // it. Each object is created only if its field is still null.
        private void InitializeExportObjects()
        {
            if (_exportObject == null)
                _exportObject = new ExportObject(this);
            if (_exportGenerator == null)
                _exportGenerator = new ExportGenerator(this, _exportObject);
        }

        // Reading this property caches the generator, so later GetObjectGenerators calls reuse it
        // instead of building new ones.
        public ExportGenerator ExportGenerator
        {
            get 
            {
                InitializeExportObjects();
                return _exportGenerator; 
            }
        }
        #endregion
    }
}
