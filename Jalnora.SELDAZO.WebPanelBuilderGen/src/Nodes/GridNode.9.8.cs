/*
 * Generates source-code lines and variable definitions for a configurable grid in a web panel,
 * built from the grid's column children. During a grid refresh, AppendSpecificGridRefreshCode runs
 * four steps in a fixed order into one shared StringBuilder. It syncs the selected order, applies
 * the saved grid configuration, writes the one-time header class setup, then writes the per-row
 * class assignments. The other members hand variables, user-selectable columns, freeze-title
 * settings and the export check to the surrounding generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // The class attributes declare the events, controls and variables this grid brings along, each
    // with a name template holding an {InternalName} placeholder. Two control entries,
    // ExtendedGridUC and OrderByUC, share the template ExtendedGridUC_{InternalName}, and both the
    // OrderByChanged and ColumnOrderChanged events are bound to that same control.
    [NodeDefinition("Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true
        )]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    //---------------Grid Configuration---------------------------
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]

    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator {
        // Writes the class assignments for each row, then asks each kind of column child to write
        // its own. Action groups and actions are read from the GridColumnsNode child, while
        // attributes, variables and SDT variables come from the GridAttributes, GridVariables and
        // GridSDTVariables collections.
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass) {
            if(ShouldIncludeRowSelection()) {
                List<string> rowClassList = new List<string>();
                rowClassList.Add(((FormDesignerPart)FormPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectCheckboxHeaderClass);
                if(!String.IsNullOrEmpty(rowClass))
                    rowClassList.Add(rowClass);
                // Each class name becomes a quoted literal joined by a space literal. For a header
                // class SelChk and rowClass Odd the result is !"SelChk" + !" " + !"Odd". With an
                // empty rowClass it is just !"SelChk".
                string rowClassUC = String.Join(" + !\" \" + ", rowClassList.Select(aux => "!\"" + aux + "\"").ToArray());
                sb.AppendWithEOL("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + rowClassUC);
            }
            // Children write their code in this order: action groups, actions, attributes,
            // variables, then SDT variables. All of them receive the same rowClass.
            foreach(ActionGroupNode child in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>()) {
                child.AppendConditionalClassesCodeTo(sb, rowClass);
            }
            foreach(ActionNode child in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>()) {
                child.AppendConditionalClassesCodeTo(sb, rowClass);
            }
            foreach(AttributeNode child in GridAttributes.OfType<AttributeNode>()) {
                child.AppendConditionalClassesCodeTo(sb, rowClass);
            }
            foreach(VariableNode child in GridVariables.OfType<VariableNode>()) {
                child.AppendConditionalClassesCodeTo(sb, rowClass);
            }
            foreach(SDTVariableNode child in GridSDTVariables.OfType<SDTVariableNode>()) {
                child.AppendConditionalClassesCodeTo(sb, rowClass);
            }
        }

        // Answers whether any header setup is needed. It returns true at once when the grid has
        // its own conditional row classes. Otherwise it scans the columns and stops at the first
        // attribute, visible variable or SDT variable with a non-empty conditional class list.
        // Hidden variables and action columns are not counted here.
        private bool HasConditionalRowOrCellClasses(GridColumnsNode cols) {
            if(HasConditionalRowClasses()) {
                return true;
            }

            foreach(BaseDesignerNode column in cols.Children) {
                var attr = column as AttributeNode;
                var var = column as VariableNode;
                var sdt = column as SDTVariableNode;
                if(attr != null && attr.ConditionalClasses != null && !attr.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;
                if(var != null && !var.IsHidden && var.ConditionalClasses != null && !var.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;
                if(sdt != null && sdt.ConditionalClasses != null && !sdt.ConditionalClasses.ConditionalClasses.IsEmpty()) return true;
            }

            return false;
        }

        // Both the container and its inner list are null-checked, so a grid with no conditional
        // row classes set, or with an empty list, gives false.
        private bool HasConditionalRowClasses() {
            return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }

        // The order-by sync comes first, so SelectedOrderBy holds the current OrderedBy value
        // before the grid configuration routine is called. The class steps come after it: the
        // initialization step writes nothing when there are no conditional classes, but the
        // per-row step still writes the ItemSelected ColumnClass line whenever row selection is
        // on.
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb) {
            if(ShouldGenerateOrderByUserControl()) {
                sb.AppendWithEOL("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
            }

            if(ShouldGenerateGridConfiguration())
                sb.AppendWithEOL("Do " + GetMethodName("ApplyGridConfiguration"));

            AppendConditionalRowClassesInitializationCode(sb);
            AppendChildConditionalClassCodeForRowClass(sb, RowClass);
        }

        // Writes the column-header class setup. The early return keeps this output out entirely
        // when neither the grid nor any column has conditional classes.
        private void AppendConditionalRowClassesInitializationCode(StringBuilder sb) {
            var gridColumns = GetChildByType<GridColumnsNode>();

            if(!HasConditionalRowOrCellClasses(gridColumns)) {
                return;
            }

            // The header class is written as a StyleClass: reference, while the per-row
            // ColumnClass in AppendChildConditionalClassCodeForRowClass uses the same setting as a
            // quoted string literal.
            if(ShouldIncludeRowSelection()) {
                sb.AppendWithEOL("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)FormPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectCheckboxHeaderClass);
            }

            // Unlike the per-row pass, this pass takes every child straight from the columns node.
            // It visits them in the order attributes, variables, SDT variables, actions, then
            // action groups.
            foreach(AttributeNode child in gridColumns.GetChildrenByType<AttributeNode>()) {
                child.AppendConditionalRowClassesInitializationCode(sb);
            }

            foreach(VariableNode child in gridColumns.GetChildrenByType<VariableNode>()) {
                child.AppendConditionalRowClassesInitializationCode(sb);
            }

            foreach(SDTVariableNode child in gridColumns.GetChildrenByType<SDTVariableNode>()) {
                child.AppendConditionalRowClassesInitializationCode(sb);
            }

            foreach(ActionNode child in gridColumns.GetChildrenByType<ActionNode>()) {
                child.AppendConditionalRowClassesInitializationCode(sb);
            }

            foreach(ActionGroupNode child in gridColumns.GetChildrenByType<ActionGroupNode>()) {
                child.AppendConditionalRowClassesInitializationCode(sb);
            }
        }

        // Writes a title with a raw checkbox for the ItemSelected column. TitleFormat is set to 1
        // first, and the title text passes the variable name to checkallgrid. Placeholder {0} is
        // filled by the variable name in both lines. Placeholder {1} gets String.Empty, so the
        // checkbox is written with an empty class attribute.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb) {
            sb.AppendWithEOL("&{0}.TitleFormat = 1".FormatWithInvariantCulture(GetVariableName("ItemSelected")));
            sb.AppendWithEOL("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".FormatWithInvariantCulture(GetVariableName("ItemSelected"), String.Empty));
        }

        #region IVariablesGenerator Members

        // The metadata variable definitions come entirely from GridExtensionsHelper, given this
        // node and its model.
        public IEnumerable<VariableDefinition> GetVariables() {
            return GridExtensionsHelper.DefineGridMetadataVariables(this, this.Model);
        }

        #endregion

        // Yields one order variable per order definition, each with the same OrderVarName and
        // type, then one SDT order variable per definition. The associated-domain variables are
        // not yielded; they are added to varPart directly. Because this is an iterator, that
        // addition only happens once the caller enumerates past the last yield.
        public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
            foreach(string orderVariable in this.BuildGridOrderVarDefinitions())
                yield return new FormVariable(this.OrderVarName, orderVariable, this.OrderVarType.ValueToString());
            foreach(VariableDefinition sdtVariable in this.BuildGridOrderBySDTVarDefinition())
                yield return new FormVariable(this.GridOrderVar, sdtVariable.Type, sdtVariable.Name, false, false, false, true, null);
            if(this.GridAssociationSDT != null)
                GridExtensionsHelper.AppendVariableNeededForAssociatedDomains(this, varPart);
        }

        // Action columns are left out by the type test. Columns of every other type, action groups
        // included, are passed through the ICustomizableColumn cast.
        public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns() {
            // Solo exponer columnasque no son acciones (no tendrían sentido)
            foreach(BaseDesignerNode column in GetChildByType<GridColumnsNode>().Where(column => !(column is ActionNode)))
                yield return column as ICustomizableColumn;
        }

        // Reads the custom property stored on the FreezeColumnTitlesControlContainer control. The
        // direct cast means a null property gives null, and a non-string value throws.
        public override string FreezeGridColumnTitles {
            get {
                return (String)this.GetControlCustomProperty("FreezeColumnTitlesControlContainer");
            }
        }

        // The name resolved from the FreezeColumnTitles variable key, which the generated code
        // uses to hold the freeze setting.
        public override string FreezeGridColumnTitleVariableName {
            get {
                return GetVariableName("FreezeColumnTitles");
            }
        }

        // Export is supported only when both tests pass. The root web form must use the
        // Traditional generator, and the grid type must be WithBaseTable or
        // WithoutBaseTableForEachInfered; any other type returns false even under Traditional.
        public bool IsExportSupported() {
            return (this.FormPart.RootNode as WebFormNode).GetWebFormGeneratorType() == WebFormGenerators_Enum.Traditional && (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);

        }
    }
}
