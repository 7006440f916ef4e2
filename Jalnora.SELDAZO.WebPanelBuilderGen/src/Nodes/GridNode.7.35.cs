/*
 * Describes a designer grid node and emits the generated-language code lines for its refresh
 * logic, conditional CSS classes, check-all header and column totals. The attribute blocks declare
 * the controls, variables and subroutines the node contributes, each named from a template
 * containing {InternalName}. The refresh hooks override base-class methods and append lines to a
 * shared StringBuilder in a fixed order. GetVariables adds to the base variables, and
 * GetObjectGenerators gathers generators from the attribute and action columns. The export helper
 * is created on first use and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Helpers.Encode;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Node's Controls Definition
    // User controls this node declares; the third argument is the generated control name template,
    // so two grids with different internal names get separate controls.
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "OrderByUC_{InternalName}", false)]
    #endregion

    #region Node's Variables Definition
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Variables, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Variables, "GridOrder_{InternalName}", true)]
    #endregion

    #region Node's Methods Definition

    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnInit, "\'E_HideShowColumns({InternalName})\'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Code, MethodVisibilityType_Enum.OnInit, "OrderByUC_{InternalName}.OrderByChanged", true)]
    #endregion

    //Node to Specialize the Grid.      
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Variables, "Export_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Variables, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Variables, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Variables, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Variables, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Variables, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Variables, "GridColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Variables, "GridOrders_{InternalName}", true)]
    #region Node's Methods Definition
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.OnInit, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "\'U_OnLineActivate({InternalName})\'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Code, MethodVisibilityType_Enum.OnInit, "\'Export_{InternalName}\'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Code, MethodVisibilityType_Enum.Internal, "\'ToggleContentView_{InternalName}\'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Code, MethodVisibilityType_Enum.OnInit, "\'E_SelectColumns({InternalName})\'", true)]
    #endregion

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Exposes the export helper, creating an ExportObject bound to this node on the first
        // read; later reads return that same instance.
        public IBaseReportHelper ExportHelperCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The null check makes creation lazy, so nodes that never export never build the
                // helper.
                if (this._exportObject == null)
                {
                    this._exportObject = new ExportObject(this);
                }
                return this._exportObject;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateExport()
        {
            // The Export flag alone is not enough: the grid must also pass IsExportSupported.
            return Export && IsExportSupported();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            // Export is supported only when the parent part's web form is a WebFormNode of type
            // Generator and the grid is WithBaseTable or WithoutBaseTableForEachInfered; any other
            // grid type returns false.
            return (this.GetParentPart().GetWebForm() as WebFormNode).WebFormType == WebFormGenerators_Enum.Generator && (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }


        /// This methods overrides the base version, to append the generation code that would not be present for a GXGrid
        /// <param name="sb"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            // Copies the current OrderedBy value into SelectedOrderBy at refresh, so the order-by
            // control shows the order the grid is using.
            if (ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine("&" + SelectedOrderBy + " = &" + OrderedBy);
            }

            // Emits a "Do" call of the HideShowColumns subroutine, which applies the runtime
            // column selection.
            if (AllowRuntimeColumnSelection)
            {
                sb.AppendLine("Do " + HideShowColumns);
            }

            // Conditional class setup is emitted before the GridFiltersUC setup, so the lines
            // appear in the generated refresh code in that order.
            AppendConditionalRowClassesInitializationCode(sb);
            AppendGridFiltersUCInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
        {
            // Emits class initialization only when the grid or one of its columns has conditional
            // classes; otherwise nothing is appended.
            GridColumnsNode cols = this.GetChildByType<GridColumnsNode>();

            if (HasConditionalRowOrCellClasses(cols))
            {
                // With row selection on, the selection column's header class is set from the
                // RowSelectionColumnClass design setting, prefixed with "ThemeClass:".
                if (ShouldIncludeRowSelection())
                {
                     sb.AppendLine("&" + ItemSelected + ".ColumnHeaderClass = ThemeClass:" + this.GetParentPart().GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);
                }

                // Columns are handled by kind: attributes first, then variables, SDT variables and
                // action columns, each through its own helper.
                foreach (AttributeNode node in cols.GetChildrenByType<AttributeNode>())
                {
                    AppendConditionalClassCodeForAttribute(node, sb);
                }

                foreach (VariableNode node in cols.GetChildrenByType<VariableNode>())
                {
                    AppendConditionalClassCodeForVariable(node, sb);
                }

                foreach (SDTVariableNode node in cols.GetChildrenByType<SDTVariableNode>())
                {
                    AppendConditionalClassCodeForSDTVariable(node, sb);
                }

                foreach (ActionNode node in cols.GetChildrenByType<ActionNode>())
                {
                    AppendConditionalClassCodeForNode(node, sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
        {
            // Row-level conditional classes are enough on their own, so the column scan is
            // skipped.
            if (HasConditionalRowClasses())
            {
                return true;
            }

            // Checks every column node by type. An action column alone never makes this true, even
            // though action columns get class code once it is true.
            foreach (BaseDesignerNode node in cols)
            {
                AttributeNode attributeNode = node as AttributeNode;
                if (attributeNode != null && attributeNode.ConditionalClasses != null && !attributeNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                VariableNode variableNode = node as VariableNode;
                // A hidden variable column is ignored here even when it has conditional classes.
                if (variableNode != null && !variableNode.Hidden && variableNode.ConditionalClasses != null && !variableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }

                SDTVariableNode sdtVariableNode = node as SDTVariableNode;
                if (sdtVariableNode != null && sdtVariableNode.ConditionalClasses != null && !sdtVariableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
                {
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasConditionalRowClasses()
        {
            // Each level may be null, so all three checks are needed before testing for emptiness.
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // Emits the per-row class assignments for a given row class: the selection column's class,
        // then the class code for combo, action, attribute, variable and SDT variable columns.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            List<string> rowClassesList;

            string classStringParam;

            if (ShouldIncludeRowSelection())
            {
                rowClassesList = new List<string>();
                // The selection column always gets the settings class, and the row class is added
                // only when it is not null or empty.
                rowClassesList.Add(this.GetParentPart().GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);
                if (!string.IsNullOrEmpty(rowClass))
                {
                    rowClassesList.Add(rowClass);
                }

                // Each class becomes a variable reference, joined with a quoted space. With a
                // settings class SelCls and a row class RowCls, this produces &SelCls + !" " +
                // &RowCls; with an empty row class it is just &SelCls.
                classStringParam = string.Join(" + !\" \" + ", rowClassesList.Select(c => "&" + c).ToArray());
                sb.AppendLine("&" + ItemSelected + ".ColumnClass = " + classStringParam);
            }

            // Combo and action columns come from the GridColumnsNode children, while attributes,
            // variables and SDT variables come from the GridAttributes, GridVariables and
            // GridSDTVariables properties.
            foreach (ComboNode node in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
            {
                AppendConditionalClassCodeForNode(node, sb, rowClass);
            }

            foreach (ActionNode node in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                AppendConditionalClassCodeForNode(node, sb, rowClass);
            }

            foreach (AttributeNode node in GridAttributes)
            {
                AppendConditionalClassCodeForAttribute(node, sb, rowClass);
            }

            foreach (VariableNode node in GridVariables)
            {
                AppendConditionalClassCodeForVariable(node, sb, rowClass);
            }

            foreach (SDTVariableNode node in GridSDTVariables)
            {
                AppendConditionalClassCodeForSDTVariable(node, sb, rowClass);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            // TitleFormat 1 is set before the Title so the header can hold HTML. The title is a
            // checkbox whose onClick calls checkallgrid with the ItemSelected name quoted. For an
            // ItemSelected of Sel, the call becomes checkallgrid(event,'Sel'), and the class
            // attribute is empty because string.Empty fills {1}.
            sb.AppendLine("&{0}.TitleFormat = 1".FormatWithInvariantCulture(this.ItemSelected));
            sb.AppendLine("&{0}.Title = !\'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,\' + !\"\'{0}\'\" +  !\');\" class=\"{1}\" >\'".FormatWithInvariantCulture(this.ItemSelected, string.Empty));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Base variables are yielded first. The whole method is an iterator, so nothing runs
            // until the caller enumerates it.
            foreach (FormVariable variable in base.GetVariables(varPart))
            {
                yield return variable;
            }

            List<AttributeNode> itemsWithTitles = new List<AttributeNode>();

            foreach (AttributeNode attributeNode in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>())
            {
                // An attribute column with an associated control yields its own variable. A column
                // without one is kept only when it has a title, so it can feed the shared titles
                // variable.
                if (attributeNode.AssociatedControl != null)
                {
                    yield return attributeNode.GetVariable();
                }
                else if (!string.IsNullOrEmpty(attributeNode.ColumnTitle))
                {
                    itemsWithTitles.Add(attributeNode);
                }
            }
            // The titles variable is created only if at least one titled column was collected.
            if (itemsWithTitles.Count > 0)
            {
                string langId = Common.GetStartupLanguageId(this.KBase);
                string bgColor = "#c0c0c0";

                // Variable to set values in the different properties of columns that <> from defaults
                string[] configArgs = new string[] { langId, bgColor, "25px" };

                // The titles variable is a 100-character varchar whose name is the ColumTitles
                // value prefixed with &; each column adds its own set lines to it.
                FormVariable titlesVariable = new FormVariable(this.TitlesInitValue, new TypeDescriptor(eDBType.DATATYPE_VCHAR, 100), "&" + this.ColumTitles, null);

                foreach (AttributeNode itemNode in itemsWithTitles)
                {
                    configArgs[2] = "25px";
                    // Datetime attributes (type "dtm", compared ignoring case) widen to 160px and
                    // also add a Width set line to the variable.
                    if (string.Equals(itemNode.GetAttribute().Type, "dtm", StringComparison.OrdinalIgnoreCase))
                    {
                        configArgs[2] = "160px";
                        titlesVariable.AddSet("&{0}.Width = {1}".FormatWithInvariantCulture(this.ItemSelected, configArgs[2]));
                    }
                    string[] configArgsByItem = new string[1];
                    // The column caption comes from the item's language property, translated into
                    // the startup language read from the knowledge base.
                    if (!string.IsNullOrEmpty(itemNode.ColumnTitle))
                        configArgsByItem[0] = LanguageService.GetTranslatedString(itemNode.LanguageProperty, langId);
                    else
                        configArgsByItem[0] = LanguageService.GetDefaultString(this.KBase, itemNode.LanguageProperty);
                    // Adds the column initialization line, built from the column's property-based
                    // name, its alignments, the shared arguments and the caption.
                    titlesVariable.AddSet(ColumnArrayVariable.GetColumnInitializationCode(itemNode.ColumnPropertyBasedName(), itemNode.Control.HAlignment, string.Empty, itemNode.VAlignment, string.Empty, this.KBase, configArgs, configArgsByItem));
                }

                yield return titlesVariable;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            // Splits the Records setting on commas and removes the first and last character of
            // each item. For 'A','B' this gives A and B. Each item must have at least two
            // characters, or Substring throws.
            return this.GetParentPart().GetSettingsProperties<WebPanelDesignerSettings>().Records.Split(',').Select<string, string>(s => s.Substring(1, s.Length - 2)).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            base.AppendGridRefreshAggregationSpecificCode(sb);

            // Binds the totals control to this grid's internal name and clears the totals
            // collection before it is rebuilt.
            sb.AppendLine(this.GridTotalsUC() + ".GridControlName = " + Grid() + ".InternalName");
            sb.AppendLine("&" + GridTotals + ".Clear()");

            // Column indexes start at 1; when row selection is on, the selection column takes
            // index 1, so the data columns start at 2.
            int i = 1;

            if (ShouldIncludeRowSelection())
            {
                i = 2;
            }

            // The index moves forward for every column, aggregated or not, so it keeps matching
            // the column's position. For example, with row selection on and columns A, B (Sum), C,
            // only B emits a total, at index 3.
            foreach (BaseDesignerNode node in base.GetChildByType<GridColumnsNode>())
            {
                if (node is IGridItem && ((IGridItem)node).IncludeAggregation != IncludeAggregation_Enum.None)
                {
                    string caption;
                    // Sum gets the sum caption key; any other non-None aggregation gets the
                    // average key.
                    caption = ((IGridItem)node).IncludeAggregation == IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";
                    // A new total item is created for each aggregated column, filled with its
                    // index, caption and formatted value, then added to the collection.
                    sb.AppendLine("&" + this.GridTotal + " = new()");
                    int colIndex = i;

                    sb.AppendLine("&{0}.ColumnIndex = {1}".FormatWithInvariantCulture(this.GridTotal, colIndex));
                    sb.AppendLine("&" + this.GridTotal + ".Caption = \"" + caption + "\"");
                    sb.AppendLine("&" + this.GridTotal + ".Value = &" + ((IGridItem)node).AggregationVariableName + ".ToFormattedString()");
                    sb.AppendLine("&" + this.GridTotals + ".Add(&" + this.GridTotal + ")");
                }
                i = i + 1;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Yields the generators of attribute columns first and then those of action columns,
            // lazily, in column order within each kind.
            foreach (AttributeNode attribute in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>())
            {
                foreach (IObjectGenerator objectGenerator in attribute.GetObjectGenerators())
                {
                    yield return objectGenerator;
                }
            }
            foreach (ActionNode action in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
            {
                foreach (IObjectGenerator objectGenerator in action.GetObjectGenerators())
                {
                    yield return objectGenerator;
                }
            }
        }
    }
}
