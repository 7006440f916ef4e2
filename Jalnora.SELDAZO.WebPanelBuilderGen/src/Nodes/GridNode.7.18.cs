/*
 * Generates the code text for a grid node in the web panel designer, appending each statement to a
 * caller-supplied StringBuilder. The class attributes pair logical keys with name templates, and
 * the WNamesHelper lookups below turn those keys into concrete variable, method and control names.
 * Refresh code runs in a fixed order: order-by sync, grid configuration, conditional class
 * initialization, then grid metadata refresh. The node also reports extra form variables, the
 * columns offered for runtime column selection, whether export applies, and the objects produced
 * by its export generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Packages.Attributes;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Environment;
using Artech.Common.Framework.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Lists;
using Artech.Common.Properties;
using Artech.Common.UI.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Models.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Udm.Framework;
using LanviRa.Utils;

using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using LanviRa;
    using Artech.Common.Helpers.Strings;

    // The keys used below, such as "SelectedOrderBy", "ApplyGridConfiguration",
    // "FreezeColumnTitles" and "FreezeColumnTitlesControlContainer", are declared here, and
    // {InternalName} in each template keeps the names distinct per grid. The ExtendedGridUC and
    // OrderByUC keys share the template "ExtendedGridUC_{InternalName}", so both resolve to the
    // same control name.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected,
        "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles",
        VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected,
        "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected,
        "ExcelFileName_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration",
        MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Protected,
        "'E_ApplyGridConfiguration({InternalName})'",
        true)]
    [MethodDef("ApplyFreezeColumnTitles",
        MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Protected,
        "'E_ApplyFreezeColumnTitles({InternalName})'",
        true)]
    [MethodDef("OnLineActivateSubroutine",
        MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Public,
        "'U_OnLineActivate({InternalName})'",
        true)]
    [MethodDef("OnLineActivateEvent",
        MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "{InternalName}.OnLineActivate",
        true)]
    [MethodDef("HideShowColumns",
        MethodType_Enum.Subroutine,
        MethodVisibilityType_Enum.Protected,
        "'E_HideShowColumns({InternalName})'",
        true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "'E_SelectColumns({InternalName})'",
        true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Private,
        "'ToggleContentView_{InternalName}'",
        true)]
    #region SELDAZOControls stuff
    [ControlDef("SelectColumns",
        ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections",
        ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer",
        ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportToCsvControl",
        ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "ExportToCsv_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "'ExportToCsv_{InternalName}'",
        true)]
    [ControlDef("ImportFromCsvCtl",
        ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected,
        "'ImportFromCsv_{InternalName}'",
        true)]
    [ControlDef("ExportControl", ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.SELDAZOContainer,
        ControlVisibilityType_Enum.Protected,
        "ExtendedGridUC_{InternalName}", false)]
    #endregion
    #region LanviRa stuff
    [VariableDef("GridMetadata",
        VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}",
        true)]
    [VariableDef("GridMetadataActionGroup",
        VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}",
        true)]
    [VariableDef("GridMetadataColumn",
        VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}",
        true)]
    [VariableDef("SelectedColumnOrder",
        VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}",
        true)]
    [VariableDef("GridMetadataColumnGroup",
        VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}",
        true)]
    [VariableDef("GridOrders",
        VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}",
        true)]
    [VariableDef("GridOrder",
        VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}",
        true)]
    #endregion LanviRa stuff
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Writes the ColumnClass assignment for every column that should carry the given row
        // class. The selection column comes first, then action groups, action buttons, attributes,
        // variables and SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            // The selection column's class is written only when row selection is part of the grid.
            if (this.ShouldIncludeRowSelection())
            {
                var columnVariables = new List<string>();
                // The first entry is tagged with "StyleClass:" and the designer's StyleClass
                // setting, which the formatter below uses to tell it apart from the row class.
                columnVariables.Add("StyleClass:" + ((FormDesignerPart)this.OwnerFormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().StyleClass);

                // An empty or null row class adds nothing, so only the style class is emitted.
                if (!string.IsNullOrEmpty(rowClass))
                    columnVariables.Add(rowClass);

                // Each entry is wrapped in quote marks. The style class gets a trailing " + " and
                // other entries a leading one, and the entries are joined with a separator that
                // adds a quoted space literal.
                string themeClassesCode = string.Join(" + !\" \" + ", columnVariables.Select(
                    e => "''" + (!e.StartsWith("StyleClass:") ? " + " : "") + e + "'" + (e.StartsWith("StyleClass:") ? " + " : "")
                    ).ToArray());

                sb.AppendLine("&" + WNamesHelper.GetVariableName(this, "ItemSelected") + ".ColumnClass = " + themeClassesCode);
            }

            // Action groups build their own column class code from the same row class, rather than
            // through AppendColumnClassCode.
            foreach (var colGroup in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
                colGroup.QueryColumnVariables(sb, rowClass);

            foreach (var buttonNode in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
                AppendColumnClassCode(buttonNode, sb, rowClass);

            // Each GridAttributes element is cast to AttributeNode. An element of another type
            // would throw InvalidCastException, and the same holds for the variable and SDT casts
            // below.
            foreach (var att in this.GridAttributes)
            {
                AppendColumnClassCode((AttributeNode)att, sb, rowClass);
            }

            foreach (var variable in this.GridVariables)
                AppendColumnClassCode((VariableNode)variable, sb, rowClass);

            foreach (var sdt in this.GridSDTVariables)
                AppendColumnClassCode((SDTVariableNode)sdt, sb, rowClass);
        }

        // Returns true as soon as the grid has conditional row classes, or as soon as one direct
        // column child has a non-empty conditional class list. Only attributes, variables and SDT
        // variables are inspected, so action columns never make this true on their own.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            if (this.HasConditionalRowClasses())
                return true;
            foreach (var child in cols.Children)
            {
                if (child is AttributeNode && ((AttributeNode)child).ConditionalClasses != null
                    && !((AttributeNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                // Hidden variables are skipped even if they define conditional classes. Attributes
                // and SDT variables have no such hidden check.
                if (child is VariableNode && !((VariableNode)child).IsHidden && ((VariableNode)child).ConditionalClasses != null
                    && !((VariableNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                if (child is SDTVariableNode && ((SDTVariableNode)child).ConditionalClasses != null
                    && !((SDTVariableNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            // Each level is checked for null, so a grid with no row class settings reports false
            // instead of throwing.
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null &&
                   !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Statement order matters: the selected order-by value and grid configuration are applied
        // before the column classes are initialized and before the metadata is refreshed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            if (ShouldGenerateOrderByUserControl())
            {
                // Copies the current OrderedBy variable into SelectedOrderBy, so the order-by
                // control reflects the active ordering on each refresh.
                sb.AppendLine("&" + WNamesHelper.GetVariableName(this, "SelectedOrderBy") + " = &" + WNamesHelper.GetVariableName(this, "OrderedBy"));
            }

            if (this.ShouldGenerateGridConfiguration())
                sb.AppendLine("Do " + WNamesHelper.GetMethodName(this, "ApplyGridConfiguration"));

            this.AppendConditionalRowClassesInitializationCode(sb);
            this.AppendGridMetadataRefreshCode(sb, this.GridMetadataName);
        }

        // Writes the initial header and column class assignments, but only when the grid has some
        // conditional row or cell class. Without any, nothing is emitted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            var cols = this.GetChildByType<GridColumnsNode>();

            if (!this.HasConditionalRowOrCellClasses(cols)) { return; }

            // Generate the default headers
            if (this.ShouldIncludeRowSelection())
                sb.AppendLine("&" + WNamesHelper.GetVariableName(this, "ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)this.OwnerFormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().StyleClass);

            // Every column kind is initialized here, including action buttons and action groups,
            // even though those kinds are not checked by HasConditionalRowOrCellClasses.
            foreach (var node in cols.GetChildrenByType<AttributeNode>())
                InitializeColumnClasses(node, sb);
            foreach (var node in cols.GetChildrenByType<VariableNode>())
                InitializeColumnClasses(node, sb);
            foreach (var node in cols.GetChildrenByType<SDTVariableNode>())
                InitializeColumnClasses(node, sb);
            foreach (var node in cols.GetChildrenByType<ActionNode>())
                InitializeColumnClasses(node, sb);

            foreach (var actionGroup in cols.GetChildrenByType<ActionGroupNode>())
                InitializeActionGroupColumnClasses(actionGroup, sb);
        }

        // Emits the check-all header for the selection column as an HTML checkbox whose onClick
        // calls checkallgrid with the quoted ItemSelected variable name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AppendLine(string.Format("&{0}.TitleFormat = 1", WNamesHelper.GetVariableName(this, "ItemSelected")));
            // Format argument {0} appears twice, once in the JavaScript call and once as the
            // variable name. {1} is string.Empty, so the rendered class attribute is empty.
            sb.AppendLine(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", WNamesHelper.GetVariableName(this, "ItemSelected"),
                string.Empty));
        }
        #region IVariablesDefinitionGenerator

        // Definitions come entirely from GridExtensionsHelper, driven by this node and the base
        // model.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, base.Model);
        }
        #endregion
        #region IVariablesGenerator Members

        // Lazily yields the base variables first and then at most one CSV-related variable.
        // Nothing extra is produced when the grid has no columns node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            foreach (var form in base.GetVariables(varPart))
            {
                yield return form;
            }

            var nodeColumns = this.GetChildByType<GridColumnsNode>();
            // GetAllNodes collects attribute nodes whose ExportToCsvOption property is true, and
            // one such node is enough to add the variable.
            if (nodeColumns != null && nodeColumns.GetAllNodes<AttributeNode>(p =>
                    p.GetPropertyValueBoolean(p.Properties.GetProperty(WBNodesPropertiesNames.ExportToCsvOption))).Any())
            {
                // DefineAscii is split on '=': the left part becomes the variable name, and the
                // type is Numeric when the right part is exactly "0", otherwise Character. For
                // example, "Sep=0" would yield a numeric variable Sep. A value without '=' makes
                // ElementAt(1) throw ArgumentOutOfRangeException.
                yield return new FormVariable(CSVHelper.DefineAscii.Split('=').ElementAt(0),
                    CSVHelper.DefineAscii.Split('=').ElementAt(1) == "0" ? DataTypes.Numeric : DataTypes.Character);
            }
        }
        #endregion
        #region IGrid

        // Offers attributes, then variables, then SDT variables for runtime column selection.
        // Action columns are not included, and the typed foreach casts throw InvalidCastException
        // for an element that lacks the interface.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            foreach (IGridAttributeNode gridAttribute in this.GridAttributes)
            {
                yield return gridAttribute;
            }

            foreach (IGridVariableNode gridVariable in this.GridVariables)
            {
                yield return gridVariable;
            }

            foreach (IGridSDTVariableNode gridSDTVariable in this.GridSDTVariables)
            {
                yield return gridSDTVariable;
            }
        }

        public override string FreezeGridColumnTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return WNamesHelper.GetControlName(this, "FreezeColumnTitlesControlContainer");
            }
        }

        public override string FreezeGridColumnTitleVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return WNamesHelper.GetVariableName(this, "FreezeColumnTitles");
            }
        }

        // True only when the owning web form uses the Default web generator and the grid either
        // has a base table or is WithoutBaseTableForEachInfered. OwnerFormDesignerPart must be a
        // WebPanelPart whose node is a WebFormNode, or the casts throw.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            return ((WebFormNode)((WebPanelPart)OwnerFormDesignerPart).GetNode()).GeneratorWeb ==
                   WebFormGenerators_Enum.Default &&
                   (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable ||
                    this.GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
        }
        #endregion
        #region IGenerateObject Members
        // Flattens the generated objects of every export generator into one lazy sequence,
        // evaluated only when the caller enumerates it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            return this.ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
        {
            // When the indexer yields null for this report type, the null-conditional access below
            // returns null rather than throwing.
            var generator = this.ExportGenerators[exportAction];
            return generator?.BaseReportHelper;
        }
        #endregion

    }
}
