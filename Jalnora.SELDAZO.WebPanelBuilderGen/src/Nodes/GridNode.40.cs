/*
 * Turns a grid node of a web panel design into generated output: default values for its export
 * properties, a selection summary built from its columns, and the grid's web form markup. The
 * class attributes declare the variables, controls, events and subroutines that each grid carries.
 * Their logical names are what GetControlName, GetVariableName and GetMethodName receive when the
 * markup is written. GridWebForm is the main path: it reads the panel's WebPanelDesignerSettings
 * and uses the check-all and order-by predicates both to open and to close a wrapping table around
 * the grid. It also asks the GridColumnsNode child for the column markup; the selection summary
 * and grid-key checks read that same child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Serialization;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.VoidObjects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility.PresentationService;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.LoadControllers;
using Jalnora.SELDAZO.ObjectDesigner.RuleProviders;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Forms.ExtendedPropertyEditor;
using Jalnora.SELDAZO.Packages.Editors.UI.UIProperties;
using Jalnora.SELDAZO.Packages.Editors.UI.UIProperties.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using KBControlType = Jalnora.Genexus.Common.KBControlType;
using PromptPriority = Jalnora.SELDAZO.Common.PromptPriority;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In each attribute the first string is the logical name used by the Get...Name calls (for
    // example "OrderByUC", "GridOrders" or "SelectColumns"), and the fourth is a name pattern that
    // embeds {InternalName}.
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
                InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // Answers only for "ExportLayout" and "GeneratedExportObjectName", returning true for
        // both; every other property name goes to the base implementation, whose result is
        // returned as is.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The out parameter must be assigned on every path, and this null is what the caller
            // gets for ExportLayout when no default layout exists.
            value = null;
            if (propertyName == "ExportLayout")
            {
                // With no default export layout, value stays null but the method still returns
                // true, so the base default is not consulted for this property.
                if (ExportLayoutHelper.DefaultExportLayout != null)
                    value = new KBObjectReference(ExportLayoutHelper.DefaultExportLayout);
            }
            else if (propertyName == "GeneratedExportObjectName")
            {
                // Object name and internal name are joined with no separator; with KBObject
                // "Customers" and grid "Grid1" this gives "CustomersGrid1", which replaces
                // "<ObjectName>" in the configured pattern.
                string objectName = this.KBObject.Name + this.InternalName;
                value = ExportLayoutHelper.ExportObjectNamePattern.Replace("<ObjectName>", objectName);
            }
            else
                return base.GetDefaultValue(propertyName, properties, out value);

            return true;
        }

        // Builds a summary node that renders as a grid, with one field per column item; the node
        // is registered with the UI part before its fields are added.
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode result = null;
            result = new SelectionSummaryNode(this, (FormDesignerPart)this.UiPart);
            // A grid named "Grid1" produces a summary node named "Grid1_SelectionSummary".
            result.InternalName = this.InternalName + "_SelectionSummary";
            this.UiPart.RegisterNode(result);
            result.Render = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

            // Only children of the columns node that implement IGridItem become fields, and each
            // field's Text is the item's DataItemName.
            foreach (IGridItem item in base.GetChildByType<GridColumnsNode>().GetChildCollection().Where(i => i is IGridItem))
            {
                SelectionSummaryFieldNode child = new SelectionSummaryFieldNode(result, (FormDesignerPart)this.UiPart);
                child.Text = item.DataItemName;
                result.GetChildCollection().Add(child);
            }
            return result;
        }

        // Nested grids never need a key; other grids need one when row selection applies or when a
        // conditional-confirm action exists.
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (this.IsNestedGrid)
                    return false;

                // The XPath ".//Action" searches every descendant of the columns node, so a
                // conditional-confirm action at any depth counts.
                return base.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Any() ||
                    this.ShouldGenerateNewRowSelection();
            }
        }

        // All three conditions must hold: selection index updating or multiple-selection drag and
        // drop, one-page-at-a-time paging, and the module check; the plain multirow flag plays no
        // part.
        public override bool ShouldGenerateNewCheckAll()
        {
            bool hasMultirrow; bool needUpdateSelectionIndex; bool hasMultipleSelectionDragAndDrop;
            this.HasMultirrow(out hasMultirrow, out needUpdateSelectionIndex, out hasMultipleSelectionDragAndDrop);
            if (!(needUpdateSelectionIndex || hasMultipleSelectionDragAndDrop))
                return false;

            // The as-cast gives null for any resolved module that is not a WebFormNode, and
            // IsNotNull is applied to that result and negated.
            return this.GetPagingMode() == PagingMode.OnePageAtATime && !(this.UiPart.ResolveModule() as WebFormNode).IsNotNull();

        }

        // BusinessAnalysisViewNode is offered as a child type only when IsSupported accepts this
        // grid; otherwise it is filtered out of the base list.
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (BusinessAnalysisViewNode.IsSupported(this))
                return base.GetSupportChildsTypes();

            return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
        }

        // Returns an empty string when runtime column selection is off, so nothing is added to the
        // form; otherwise it emits an image action bound to the SelectColumns event.
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!this.ShouldGenerateAllowRuntimeColumnSelection())
                return string.Empty;

            Image img = Image.Get(this.UiPart.Model, "SELDAZOSelectColumn");
            return WebForm.RuleControl(this.GetControlName("SelectColumns"), "SELDAZOActionGridImage", img.Id.ToString(), this.GetMethodName("SelectColumns"));
        }

        // The string returned is the grid markup, wrapped in a table when check-all or the
        // order-by control is generated.
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.UiPart).GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();
            // The capacity of 2 is only an initial size; later steps can add more entries.
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
            Dictionary<string, object> itemSelectedProperties = new Dictionary<string, object>(2);

            // Sortable is decided by precedence: row selection forces false, then
            // DisableGridSorting forces false, and only otherwise is GridSortable used.
            if (this.ShouldIncludeRowSelection())
            {
                gridProperties.Add("Sortable", false);
                itemSelectedProperties.Add("ColAutoResize", false);
                // The selection column gets a fixed width of 20 with auto-resize off, so it stays
                // narrow next to the data columns.
                itemSelectedProperties.Add("ColWidth", 20);
            }
            else if (settings.DisableGridSorting)
                gridProperties.Add("Sortable", false);
            else
                gridProperties.Add("Sortable", settings.GridSortable);

            if (this.CustomRender != null)
                gridProperties.Add("SflRender", this.CustomRender.Name);

            gridProperties.Add("AllowSelection", this.AllowSelection);

            // Multiple-selection drag and drop turns on both AllowDrag and AllowDrop whatever
            // their own flags say; otherwise each is added only when its flag is true and is left
            // out when false.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                    gridProperties.Add("AllowDrag", true);

                if (this.AllowDrop)
                    gridProperties.Add("AllowDrop", true);
            }

            if (this.GridType == GridType_Enum.SDTGrid)
                gridProperties.Add("SdtColMember", this.GetSDTCollection());

            // The base table is set only for grids of type WithBaseTable that also have a base
            // transaction.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
                gridProperties.Add("ControlBaseTable", this.BaseTrn.GetBaseTableName(this.UiPart.Model));

            // The same condition is tested again after the grid, so every table, row and cell
            // opened here is closed there; if the two tests disagreed, the markup would be
            // unbalanced.
            if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                sb.AppendLine(WebForm.BeginTable(this.GetControlName("TableGridContainer"), settings.TableGridContainerClass));
                sb.AppendLine(WebForm.BeginRow());
                sb.AppendLine(WebForm.BeginCell());

                // The check-all checkbox gets its own cell, and a fresh cell is opened for the
                // grid. When both features apply, the layout is checkbox cell, grid cell, order-by
                // cell.
                if (this.ShouldGenerateNewCheckAll())
                {
                    sb.AppendLine(WebForm.CheckBoxVariable(this.GetVariableName("CheckAll"), settings.CheckAllClass));
                    sb.AppendLine(WebForm.EndCell());
                    sb.AppendLine(WebForm.BeginCell());
                }
            }

            // PageSize is passed as text, and the conditions, orders and maxRows arguments go
            // straight through to BeginGrid.
            sb.AppendLine(WebForm.BeginGrid(this.GetControlName("Grid"), this.PageSize.ToString(), conditions, orders, maxRows,
                HTMLSFL.BackColorStyle_Enum.Report, 1, 0, gridProperties));

            // The selection variable is written before the columns, so it becomes the grid's first
            // column.
            if (this.ShouldIncludeRowSelection())
                sb.AppendLine(WebForm.GridVariable(this.GetVariableName("ItemSelected"), string.Empty, string.Empty, true, null, itemSelectedProperties));

            sb.AppendLine(base.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));

            sb.AppendLine(WebForm.EndGrid());

            if (this.ShouldGenerateNewCheckAll() || this.ShouldGenerateOrderByUserControl())
            {
                // Closes the grid's cell and opens another to hold the order-by control next to
                // the grid.
                if (this.ShouldGenerateOrderByUserControl())
                {
                    sb.AppendLine(WebForm.EndCell());
                    sb.AppendLine(WebForm.BeginCell());
                    // The attribute values begin with "&amp;" because this is markup: a variable
                    // reference written as "&" has to be escaped here.
                    sb.AppendLine("<gxSELDAZOOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
                }

                // Closes whichever cell is still open (the grid's or the order-by control's), then
                // the row and the table.
                sb.AppendLine(WebForm.EndCell());
                sb.AppendLine(WebForm.EndRow());
                sb.AppendLine(WebForm.EndTable());
            }

            return sb.ToString();
        }

        // Parameters are always kept for the OrderByUCClick method (a case-sensitive ordinal
        // comparison); every other method defers to the base decision.
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (string.Equals(method.GetName(), "OrderByUCClick")) return true;

            return base.KeepUserParameters(method);
        }
    }
}
