/*
 * Builds generated event and subroutine source text for a designer grid node by appending lines to
 * a StringBuilder. During grid refresh it copies the current order into the order-by control
 * variable, calls the grid configuration subroutine and initializes conditional row and cell
 * classes before appending column code. Other members expose the grid's variables,
 * runtime-selectable columns, freeze-title names, export support and the objects and report
 * helpers produced by its export generators. The conditional-class methods all check the row's own
 * classes and then visit the column children by node type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions;
using Artech.Common.Helpers.ADO;
using Artech.Genexus.Common.CodeGeneration;
using Artech.Genexus.Common.Krl;
using Artech.Genexus.Common.Krl.Structs;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Wiki;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WWPBaseObjects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using LanviRa.Utils;
using Enumerable = Artech.Common.Collections.Enumerable;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node's designer metadata, plus the variables, controls, events and subroutines it owns.
    // Each name template substitutes the node's InternalName, so for InternalName "Orders" the
    // GridOrder variable becomes GridOrder_Orders. The first argument of each entry is a key; the
    // code below passes keys such as "SelectedOrderBy", "ApplyGridConfiguration" and
    // "FreezeColumnTitlesControlContainer" to GetVariableName, GetMethodName and
    // GetControlVariableName.
    [NodeDefinition("Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Asp, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Appends per-row class assignments for a given row class expression. The selection
        // column's class is emitted here only when row selection is included. Every column child
        // is then handed to AppendChildConditionalClassCode with the same rowClass. Output order
        // is action groups, actions, attributes, variables, then SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            List<string> conditionsIfClause;

            if (ShouldIncludeRowSelection())
            {
                // Starts with the designer-wide ColumnClass setting, so the selection column
                // always carries it even when rowClass is blank.
                conditionsIfClause = new List<string>();

                conditionsIfClause.Add(((FormDesignerPart)this.RootModel).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClass);

                if (!String.IsNullOrWhiteSpace(rowClass))
                {
                    conditionsIfClause.Add(rowClass);
                }

                // Parts are concatenated in generated code with a literal space between them. For
                // ColumnClass "GridCol" and rowClass "&RowCls" the result is GridCol + !" " +
                // &RowCls. With a blank rowClass it is just GridCol.
                string rowConditionalStatement = String.Join(" + !\" \" + ", conditionsIfClause.Select(condition => condition).ToArray());

                sb.AppendLineSmart("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + rowConditionalStatement);
            }

            // Actions and action groups are read from the GridColumnsNode child, while attributes
            // and variables come from the GridAttributes, GridVariables and GridSDTVariables
            // collections.
            foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
            {
                AppendChildConditionalClassCode(actionGroup, sb, rowClass);
            }

            foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                AppendChildConditionalClassCode(action, sb, rowClass);
            }

            foreach (AttributeNode attribute in GridAttributes)
            {
                AppendChildConditionalClassCode(attribute, sb, rowClass);
            }

            foreach (VariableNode attribute in GridVariables)
            {
                AppendChildConditionalClassCode(attribute, sb, rowClass);
            }
            foreach (SDTVariableNode attribute in GridSDTVariables)
            {
                AppendChildConditionalClassCode(attribute, sb, rowClass);
            }
        }

        // True when the row itself has conditional classes, or when any direct column child that
        // is an attribute, variable or SDT variable has a non-null ConditionalClasses holding at
        // least one entry. Action and action-group columns are not inspected, so they alone never
        // make this true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
                return true;

            // Returns at the first match, so later children are not examined once one column
            // qualifies.
            foreach (BaseDesignerNode col in cols.Children)
            {
                if (col is AttributeNode && (col as AttributeNode).ConditionalClasses != null && !Enumerable.IsEmpty<ConditionalThemeClass>((col as AttributeNode).ConditionalClasses.ConditionalClasses))
                {
                    return true;
                }

                // Variables count whether or not they are read-only.
                if (col is VariableNode && (col as VariableNode).ConditionalClasses != null && !Enumerable.IsEmpty<ConditionalThemeClass>((col as VariableNode).ConditionalClasses.ConditionalClasses))
                {
                    return true;
                }

                if (col is SDTVariableNode && (col as SDTVariableNode).ConditionalClasses != null && !Enumerable.IsEmpty<ConditionalThemeClass>((col as SDTVariableNode).ConditionalClasses.ConditionalClasses))
                {
                    return true;
                }
            }

            return false;
        }

        // Guards both the outer object and its inner list against null before testing for
        // emptiness. A configured but empty list counts as having no conditional row classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null &&
                   !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }


        // Emits grid refresh code in a fixed order: the order-by copy, the grid configuration
        // call, conditional class initialization, and finally the column code. Each of the first
        // two steps is emitted only when its feature is enabled.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the current OrderedBy value into the variable bound to the order-by
                // control, so the control reflects the active order on refresh.
                sb.AppendLineSmart("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
            }
            if (ShouldGenerateGridConfiguration())
            {
                sb.AppendLineSmart("Do " + this.GetMethodName("ApplyGridConfiguration"));
            }
            AppendConditionalRowClassesInitializationCode(sb);

            AppendColumnNodes(sb, this.Columns);
        }

        // Emits nothing unless the row or at least one attribute or variable column has
        // conditional classes. Otherwise it sets the selection column header class, when selection
        // is included, and initializes each column in the order attributes, variables, SDT
        // variables, actions, action groups.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();

            if (!HasConditionalRowOrCellClasses(gridColumns))
            {
                return;
            }

            if (ShouldIncludeRowSelection())
            {
                // The header class is written with a StyleClass: prefix on the configured
                // ColumnClass, unlike the row-level assignment, which uses the bare setting.
                sb.AppendLineSmart("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)this.RootModel).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClass);
            }

            foreach (AttributeNode attribute in gridColumns.GetChildrenByType<AttributeNode>())
            {
                AppendConditionalRowClassInitializationinCode(attribute, sb);
            }

            foreach (VariableNode variable in gridColumns.GetChildrenByType<VariableNode>())
            {
                AppendConditionalRowClassInitializationinCode(variable, sb);
            }

            foreach (SDTVariableNode variable in gridColumns.GetChildrenByType<SDTVariableNode>())
            {
                AppendConditionalRowClassInitializationinCode(variable, sb);
            }

            foreach (ActionNode action in gridColumns.GetChildrenByType<ActionNode>())
            {
                AppendConditionalRowClassInitializationinCode(action, sb);
            }

            foreach (ActionGroupNode actionGroup in gridColumns.GetChildrenByType<ActionGroupNode>())
            {
                AppendConditionalRowClassInitializationinCode(actionGroup, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            // Sets TitleFormat to 1 on the selection variable before assigning its markup title.
            sb.AppendLineSmart(String.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
            // Builds a checkbox title whose onClick passes the selection variable's name, quoted,
            // to checkallgrid. The class placeholder is filled with String.Empty, so the rendered
            // attribute is class="".
            sb.AppendLineSmart(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), String.Empty));
        }

        #region IVariablesGenerator

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            // Variable definitions are produced entirely by GridExtensionsHelper from this node
            // and its model.
            return GridExtensionsHelper.DefineGridMetadataVariables(this, this.Model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Re-yields the base variables unchanged. Being an iterator, the base enumeration runs
            // only when the caller enumerates the result.
            foreach (var varDef in base.GetVariables(varPart))
            {
                yield return varDef;
            }
        }

        #endregion

        #region IGridNode Members
        // Every base column, read-only or not, is offered for runtime column selection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            // Passes through the base columns lazily without filtering or adding any.
            foreach (var column in base.GetRuntimeColumnSelectionColumns())
            {
                yield return column;
            }
        }

        public override string FreezeGridColumnTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolves the generated name of the freeze-titles container control declared in
                // the attributes above.
                return GetControlVariableName("FreezeColumnTitlesControlContainer");
            }
        }

        public override string FreezeGridColumnTitleVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetVariableName("FreezeColumnTitles");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            // Export is supported only for informative web panels whose grid has a base table or
            // an inferred for-each. Any other generator or grid type returns false.
            return (GetWebPanel() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.InformativeWebPanel
                   &&
                   (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }
        #endregion

        #region IGenerateObject

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetObjectGenerators()
        {
            // Flattens the generated objects of every export generator in the list into one
            // sequence. An empty generator list yields an empty sequence.
            return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
        {
            // Looks up the generator registered for the requested report type. When none is
            // registered, the method returns null instead of a helper.
            ImportExportGenerator generator = ExportGenerators[exportAction];
            return generator == null ? null : generator.BaseReportHelper;
        }
    }
}
