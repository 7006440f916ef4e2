/*
 * Generates source-text snippets, in a language whose variables are written with a leading "&",
 * for a grid node of a web panel designer. One method builds the body of the handler for an
 * order-by change: it copies the chosen ordering into the ordered-by variable, optionally into the
 * grid-settings copy, and then either resets to the first page or refreshes the grid, depending on
 * the grid type and the designer's order-changed setting. The other method builds code that fills
 * a column collection from the grid's hideable attributes, variables and SDT variables. Each
 * method returns null when its feature is off, and resolves names through GetVariableName and
 * GetControlName.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.Udm.Framework;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template carries an {InternalName} placeholder, so the generated variable, control
    // and event names are tied to this grid's internal name.
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Invisible, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Invisible, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Invisible, "GridColumn_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Invisible, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Invisible, "GridTotal_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Invisible, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Invisible, "SelectedOrderBy_{InternalName}", true)]

    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Invisible, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Invisible, "ExcelErr_{InternalName}", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.ReadOnly, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.ReadOnly, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Editable, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.ReadOnly, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Invisible, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.ReadOnly, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ReadOnly, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Invisible, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public partial class GridNode: BaseGridNode, IVariablesGenerator, IGrid,IGenerateObject
	{

        // The implementer key "OrderByUCClick" matches the MethodDef declared on the class, whose
        // target is the OrderByChanged event of the OrderByUC_{InternalName} control.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            // With no order-by control there is no event to handle, so no handler text is
            // produced.
            if (!ShouldGenerateOrderByUserControl())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            // This assignment must come first, because the grid-settings line below copies from
            // OrderedBy, not from SelectedOrderBy.
            sb.AppendLine(string.Concat("&", GetVariableName("OrderedBy"), " = &", GetVariableName("SelectedOrderBy")));
            if (ShouldGenerateGridSettings() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine(string.Concat("&", GetVariableName("GridSettingsOrderedBy"), " = &", GetVariableName("OrderedBy")));
            }
            GridType_Enum gridType = GridType;
            // The settings are read from the designer part, so the part must be a FormDesignerPart
            // for this cast to succeed.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // The default enum value is handled like WithoutBaseTable and DataProviderGrid. For
            // these grid types, going to the first page means setting the CurrentPage variable to
            // 1 and then calling Refresh, not calling FirstPage.
            if (gridType == default(GridType_Enum) || gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.DataProviderGrid)
            {
                if (settings.OrderChangedBehavior == "GoToFirstPage")
                {
                    sb.AppendLine(string.Concat("&", GetVariableName("CurrentPage"), " = 1"));
                }
                sb.AppendLine(string.Concat(GetControlName("Grid"), ".Refresh()"));
            }
            else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) && settings.OrderChangedBehavior == "GoToFirstPage")
            {
                sb.AppendLine(string.Concat(GetControlName("Grid"), ".FirstPage()"));
            }
            else
            {
                sb.AppendLine(string.Concat(GetControlName("Grid"), ".Refresh()"));
            }
            return sb.ToString();
        }


        // The implementer key "LoadAvailableColumns" ties this generator to the designer method of
        // that name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // When runtime column selection is not allowed, no column list is generated at all.
            if (!GetAllowRuntimeColumnSelectionValue())
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            IEnumerable<AttributeNode> hideableAttributes;
            IEnumerable<VariableNode> hideableVars;
            IEnumerable<SDTVariableNode> hideableSdtVariables;
            WebFormNode webForm = null;
            // GetHideableColumns fills the three sequences that the loops below read.
            GetHideableColumns(out hideableAttributes, out hideableVars, out hideableSdtVariables);
            // The GridColumns and GridColumn names are resolved on the root WebFormNode, not on
            // this grid node.
            webForm = Part.RootNode as WebFormNode;
            // The collection is recreated first, so each run of the generated code starts from an
            // empty list. If all three sequences are empty, this is the only line returned.
            sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumns"), " = new()"));
            // Each column goes through the same five steps: create a new item, set its name, title
            // and visibility, then add it. Items are added in order: attributes first, then
            // variables, then SDT variables.
            foreach (AttributeNode hideableAttribute in hideableAttributes)
            {
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"", hideableAttribute.Name, "\""));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = ", hideableAttribute.Title.ToGxString()));
                // Visible is written through string.Format, so its .NET string form is placed into
                // the generated code.
                sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), hideableAttribute.Visible));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
            }
            foreach (VariableNode hideableVar in hideableVars)
            {
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
                // Variable columns get a leading "&" in AttributeName, so a variable named Total
                // is stored as !"&Total". This keeps it distinct from an attribute of the same
                // name.
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"&", hideableVar.Name, "\""));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = ", hideableVar.Title.ToGxString()));
                sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), hideableVar.Visible));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
            }
            foreach (SDTVariableNode hideableSdtVariable in hideableSdtVariables)
            {
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), " = new()"));
                // SDT variable columns are prefixed with "SDT:", which marks the third kind of
                // column within the same AttributeName field.
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".AttributeName = !\"SDT:", hideableSdtVariable.Name, "\""));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumn"), ".ColumnTitle = ", hideableSdtVariable.Title.ToGxString()));
                sb.AppendLine(string.Format("&{0}.ShowAttribute = {1}", webForm.GetVariableName("GridColumn"), hideableSdtVariable.Visible));
                sb.AppendLine(string.Concat("&", webForm.GetVariableName("GridColumns"), ".Add(&", webForm.GetVariableName("GridColumn"), ")"));
            }
            return sb.ToString();
        }

    }
}
