/*
 * Builds the GeneXus-style code text that a designer grid node contributes to a generated web
 * panel: refresh logic, per-row and per-cell style class setup, the legacy select-all checkbox
 * title, the grid's form variables, the columns offered for runtime selection, and export support.
 * The class attributes bind logical names to name templates containing {InternalName}. The code
 * never writes those names directly; it looks them up with GetResolvedVariableName,
 * GetRaisedMethodName and GetResolvedControlName. Most output is appended line by line to a
 * caller-supplied StringBuilder through AddLine, so the order of the calls is the order of the
 * generated statements.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Selection;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Adapter;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Designer;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Logger;
using Jalnora.SELDAZO.Common.MetadataTransfer;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Convertion;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Versioning.ExtendedGridCSV;
using Jalnora.SELDAZO.WebPanelBuilderGen.CrossDataBaseTypeManager.WebPanelDataTypeManagers.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using System.Windows.Forms;
using Artech.Common.Helpers;
using Artech.Common.Controls;
using Jalnora.SELDAZO.Common.ImportExportLog;
using Artech.Template.Designer.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Versioning.FilterExportedFields;
using Jalnora.SELDAZO.ObjectDesigner.Versioning.Docx;
using Jalnora.SELDAZO.ObjectDesigner.Versioning.ExcelGridExt;
using Artech.Template.Generator.Grids;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each Def attribute maps a logical name used in the code below to a generated name template,
    // and {InternalName} keeps two grids on one panel from colliding; note that OrderByUC and
    // ExtendedGridUC are given the same template, so both logical names resolve to one control
    // name.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SwitchToGridView", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExtendedGridUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportToCsvControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "Export_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OrderByUCClick", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ImportFromCsv", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectColumns", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", isMandatoryOverride: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Late, "SelectedColumnOrder_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Late, "GridMetadataActionGroup_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Late, "GridMetadataColumnGroup_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Late, "GridMetadataColumn_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Late, "GridOrders_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Late, "GridOrder_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnFilterSections", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", isHidden: false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Late, "SelectedOrderBy_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Late, "GridMetadata_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Late, "FreezeColumnTitles_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Late, "ExcelFileName_{InternalName}", generateInConfiguration: true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Late, "ExcelErr_{InternalName}", generateInConfiguration: true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
    {
        // Emits grid refresh code in a fixed order: sync the order-by variable, run the
        // configuration subroutine, initialize conditional classes, and only then call the select
        // method, so the select call always runs after the state it reads has been set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the grid's current ordered-by value into the variable that the order-by
                // user control reads, emitted as an assignment between two &-prefixed variables.
                sb.AddLine("&" + GetResolvedVariableName("SelectedOrderBy") + " = &" + GetResolvedVariableName("OrderedBy"));
            }

            if (ShouldGenerateGridConfiguration())
            {
                // ApplyGridConfiguration is declared as a Subroutine, so it is invoked with a "Do"
                // statement and not with a call expression.
                sb.AddLine("Do " + GetRaisedMethodName("ApplyGridConfiguration"));
            }

            AppendConditionalRowClassesInitializationCode(sb);

            // Appended unconditionally, even when neither optional block above produced output.
            sb.AddLine(SelectMethodName + "()");
        }

        // Writes nothing when neither the grid nor any of its attribute or variable columns has
        // conditional classes; otherwise it sets the selection column's header class and then lets
        // each column emit its own class code, in the order attributes, variables, SDT variables,
        // actions and action groups.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            GridColumnsNode cols = GetChildByType<GridColumnsNode>();
            if (!HasConditionalRowOrCellClasses(cols))
            {
                return;
            }
            if (ShouldIncludeRowSelection())
            {
                // The header class of the selection checkbox column is set to the theme from the
                // designer settings, written with the StyleClass: prefix.
                sb.AddLine("&" + GetResolvedVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + App.GetSettingsProperties<WebPanelDesignerSettings>().Theme);
            }
            foreach (AttributeNode attributeNode in cols.GetChildrenByType<AttributeNode>())
            {
                AppendInternalRowClassCode((AttributeNode)attributeNode, sb);
            }
            foreach (VariableNode variableNode in cols.GetChildrenByType<VariableNode>())
            {
                AppendInternalRowClassCode((VariableNode)variableNode, sb);
            }
            foreach (SDTVariableNode sdtVariableNode in cols.GetChildrenByType<SDTVariableNode>())
            {
                AppendInternalRowClassCode((SDTVariableNode)sdtVariableNode, sb);
            }
            foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
            {
                AppendInternalRowClassCode(action, sb);
            }
            foreach (ActionGroupNode actionGroup in cols.GetChildrenByType<ActionGroupNode>())
            {
                AppendInternalRowClassCode(actionGroup, sb);
            }
        }

        // Row-level classes are checked first; only then are the direct children of the columns
        // node scanned, and the first non-empty set ends the scan.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (HasConditionalRowClasses())
            {
                return true;
            }

            foreach (var currVar in cols)
            {
                // With the null-conditional chain, a child of another type or with no
                // ConditionalClasses yields null, and null == false is false, so it is skipped;
                // only variable, SDT variable and attribute columns can make this true, and
                // actions or action groups never do.
                if ((currVar as VariableNode)?.ConditionalClasses?.ConditionalClasses.IsEmpty() == false ||
                    (currVar as SDTVariableNode)?.ConditionalClasses?.ConditionalClasses.IsEmpty() == false ||
                    (currVar as AttributeNode)?.ConditionalClasses?.ConditionalClasses.IsEmpty() == false)
                {
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            // Short-circuit order matters: each null check guards the next member access, so a
            // missing container or list counts as having no row classes.
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Given a row class expression, first sets the selection column's class to the theme
        // combined with that expression, then asks each action group, action, attribute, variable
        // and SDT variable column to emit its own class code for the same expression.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if (ShouldIncludeRowSelection())
            {
                var castedRowClasses = new List<string>();
                castedRowClasses.Add(App.GetSettingsProperties<WebPanelDesignerSettings>().Theme);

                if (!String.IsNullOrEmpty(rowClass)) castedRowClasses.Add(rowClass);

                // Each part is wrapped in parentheses and joined with a space literal. With theme
                // T and rowClass &Cls this yields (T) + !" " + (&Cls); with an empty or null
                // rowClass only (T) remains.
                string mergedClasses = String.Join(" + !\" \" + ", castedRowClasses.ToArray().Select(x => $"({x})"));

                sb.AddLine($"&{ GetResolvedVariableName("ItemSelected") }.ColumnClass = { mergedClasses }");
            }

            GridColumnsNode cols = GetChildByType<GridColumnsNode>();

            foreach (ActionGroupNode actionGroup in cols.GetChildrenByType<ActionGroupNode>())
            {
                AppendChildConditionalClassCodeForRowClass(actionGroup, sb, rowClass);
            }

            foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
            {
                AppendChildConditionalClassCodeForRowClass(action, sb, rowClass);
            }

            // Attributes, variables and SDT variables come from the Grid* collections here, while
            // actions and action groups come from the columns node's children.
            foreach (AttributeNode attributeNode in GridAttributes.OfType<AttributeNode>())
            {
                AppendChildConditionalClassCodeForRowClass((AttributeNode)attributeNode, sb, rowClass);
            }

            foreach (VariableNode variableNode in GridVariables.OfType<VariableNode>())
            {
                AppendChildConditionalClassCodeForRowClass((VariableNode)variableNode, sb, rowClass);
            }

            foreach (SDTVariableNode sdtVariableNode in GridSDTVariables.OfType<SDTVariableNode>())
            {
                AppendChildConditionalClassCodeForRowClass((SDTVariableNode)sdtVariableNode, sb, rowClass);
            }
        }

        // Emits the legacy select-all header: TitleFormat is set to 1 and Title to an HTML
        // checkbox whose onClick calls checkallgrid with the resolved ItemSelected variable name
        // as a quoted argument. The class attribute is always empty because string.Empty is
        // interpolated into it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AddLine($"&{GetResolvedVariableName("ItemSelected")}.TitleFormat = 1");
            sb.AddLine($"&{GetResolvedVariableName("ItemSelected")}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{GetResolvedVariableName("ItemSelected")}'\" +  !');\" class=\"{string.Empty}\" >'");
        }

        #region OverridenMethods
        // Delegates entirely to the shared grid-extensions helper, passing this node and its
        // model, to define the grid metadata variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, this.Model);
        }

        // Lazy iterator, so nothing runs until it is enumerated. Plain grid variables become
        // Normal form variables that carry their recalc-initialization flag, default value,
        // description, length and decimals, with length and decimals falling back to an empty
        // string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (BaseVariableNode gridvar in GridVariables)
                yield return new FormVariable(gridvar, GetFormVariableName(gridvar, true), FormVariableType_Enum.Normal, gridvar.GetProperty(Properties.VAR_INITIALIZE_IN_RECALC).ValueAsBoolean, gridvar.GetProperty(Properties.VAR_DEFAULT_VALUE).Value, gridvar.GetProperty(Properties.DESCRIPTION).Value, gridvar.GetProperty(Properties.LENGTH).GetDefault(string.Empty), gridvar.GetProperty(Properties.DECIMALS).GetDefault(string.Empty));

            // SDT variables become CollectionOfComplex variables. The name is passed through
            // GetCollectionSDTVariableName, recalc initialization is always false and the default
            // value is always empty.
            foreach (SDTVariableNode gridSdtVariable in GridSDTVariables)
                yield return new FormVariable(gridSdtVariable, GetCollectionSDTVariableName(GetFormVariableName(gridSdtVariable, true)), FormVariableType_Enum.CollectionOfComplex, false, string.Empty, gridSdtVariable.GetProperty(Properties.DESCRIPTION).Value, gridSdtVariable.GetProperty(Properties.LENGTH).GetDefault(string.Empty), gridSdtVariable.GetProperty(Properties.DECIMALS).GetDefault(string.Empty));
        }

        // Yields the grid's Attributes first, skipped when null, then every column-node child that
        // is an invisible column definition and also customizable. The explicit cast in the first
        // foreach throws InvalidCastException for any attribute that does not implement
        // ICustomizableColumn.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            if (this.Attributes != null)
                foreach (ICustomizableColumn attr in this.Attributes)
                    yield return attr;

            foreach (var child in GridColumnsNode.GetChildrenOfType<IInvisibleColumnDefinition>())
                if (child is ICustomizableColumn)
                    yield return (ICustomizableColumn)child;
        }

        // Resolves the control name of the container that holds the frozen column titles; the
        // resolved value is cast to string.
        public override String FreezeGridColumnTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)this.GetResolvedControlName("FreezeColumnTitlesControlContainer");
            }
        }

        // Resolves the name of the variable that holds the freeze-column-titles setting.
        public override String FreezeGridColumnTitleVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetResolvedVariableName("FreezeColumnTitles");
            }
        }
        #endregion

        #region Export

        // Returns false for any grid whose web form is a WebFormNode using the WorkWithDevices
        // generator. Otherwise export is supported only for grids with a base table or inferred
        // for-each grids without one. For example, a WithBaseTable grid on a non-WorkWithDevices
        // form returns true.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            bool isWorkWithDevices = (GetWebForm() is WebFormNode) && ((WebFormNode)GetWebForm()).WebFormGenerator == WebFormGenerators_Enum.WorkWithDevices;
            return !isWorkWithDevices && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }

        #region IObjectGenerator Members
        // Flattens the generated objects of every registered export generator into one sequence,
        // in list order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetObjectGenerators()
        {
            return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }

        /// <summary>
        /// Get the report helper for a give export action. This method is well defined only for the grids that exports data
        /// </summary>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
        {
            // The generators are looked up by report type, and a type with no registered generator
            // yields null.
            var exportGen = ExportGenerators[exportAction];
            if (exportGen == null)
                return null;

            return exportGen.BaseReportHelper;
        }
        #endregion
        #endregion
    }
}
