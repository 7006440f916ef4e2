/*
 * Describes a grid on a web panel designer form and generates its web form markup. The class
 * attributes declare the variables, controls and events the grid contributes, each with a name
 * template built from the grid's InternalName. Property hooks decide when the export properties
 * are visible and what their defaults are. GridWebForm assembles the grid markup, optionally
 * wrapped in a one-row table that also holds a check-all variable and an order-by user control.
 * Column markup comes from the GridColumnsNode child, which GetAllowRuntimeColumnSelectionValue,
 * ConditionalRowClasses and NeedGenerateGridKey also read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute registers one generated variable, control or method under a logical name,
    // which code such as GetVariable("GridOrders") or GetControl("SelectColumns") uses. The name
    // template embeds {InternalName}, so each element is tied to this grid's internal name.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.ATTRIBUTE, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.ATTRIBUTE, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ATTRIBUTE, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ATTRIBUTE, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.ATTRIBUTE, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ATTRIBUTE, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ATTRIBUTE, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ATTRIBUTE, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.ATTRIBUTE, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.FIRSTRECORD, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PARENT, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.FIRSTRECORD, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.FIRSTRECORD, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.FIRSTRECORD, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.FIRSTRECORD, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.BUSINESSCOMPONENT, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.FIRSTRECORD, "K2BSelectColumns{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IGenerateObject
    {
        #region //--> Export
        // The reference is restricted to Procedure objects. IsVisibleProperty shows it only while
        // ShouldGenerateExport() is true, and GetDefaultValue supplies its default.
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [Category("Modes")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("Export")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Procedure))]
        public KBObjectReference ExportLayout
        {
            get { return GetPropertyValue<KBObjectReference>("ExportLayout"); }
            set
            {
                SetPropertyValue("ExportLayout", value);
            }
        }

        // Returns false when the grid has no GridColumnsNode child. Otherwise it returns that
        // child's AllowRuntimeColumnSelection flag.
        public bool GetAllowRuntimeColumnSelectionValue()
        {
            if (GetChildByType<GridColumnsNode>() == null)
                return false;

            return GetChildByType<GridColumnsNode>().AllowRuntimeColumnSelection;
        }

        public Jalnora.SELDAZO.Common.Types.ConditionalThemeClasses ConditionalRowClasses
        {
            get
            {
                // Yields null rather than throwing when there is no GridColumnsNode child.
                return GetChildByType<GridColumnsNode>()?.ConditionalRowClasses;
            }
        }

        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // The "is WebFormNode" test is true only when a WebFormNode ancestor is found.
                case "CustomRender":
                    return GetParent<WebFormNode>() is WebFormNode;
                case "Export":
                    return IsExportSupported();
                // These three export detail properties share one rule: they show only when export
                // markup will be generated.
                case "ExportCondition":
                case "ExportLayout":
                case "GeneratedExportObjectName":
                    return ShouldGenerateExport();
                // Reads AllowSelection from the property bag being edited rather than from this
                // node.
                case "GenerateOnLineActivateEvent":
                    return propertyBag.GetPropertyValue<bool>("AllowSelection");
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        // Returning true means the value, even when null, is final and the base class is not
        // consulted.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ExportLayout":
                    // When no default layout object exists, value stays null but the method still
                    // returns true.
                    KBObject defaultExportLayout = GetDefaultExportLayout();
                    if (defaultExportLayout != null)
                        value = new KBObjectReference(defaultExportLayout);
                    return true;
                case "GeneratedExportObjectName":
                    // For example, object "Customers" with grid "Grid1" gives "CustomersGrid1". A
                    // pattern such as "Export<ObjectName>" would then yield
                    // "ExportCustomersGrid1".
                    string objectName = KBObject.Name + InternalName;
                    value = GetExportObjectNamePattern().Replace("<ObjectName>", objectName);
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }
        #endregion //--> Export

        #region //--> SelectionSummaryNode
        // Creates a selection summary named "<InternalName>_SelectionSummary" and adds it as a
        // sibling of this grid under the same parent. It then gets one SelectionSummaryFieldNode
        // per grid item, each linked to the item through GetReference().
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode final;
            final = new SelectionSummaryNode(this, this.GetPart<FormDesignerPart>());
            {
                SelectionSummaryFieldNode node;
                final.InternalName = this.InternalName + "_SelectionSummary";
                this.Parent.Add(final);
                final.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;

                // Field order follows the order of GridItems.
                foreach (IGridItem gidx in GridItems)
                {
                    node = new SelectionSummaryFieldNode(final, this.GetPart<FormDesignerPart>());
                    node.LinkedField = gidx.GetReference();
                    final.Add(node);
                }
            }
            return final;
        }
        #endregion

        #region //--> Region_Generator

        // Nested grids never need a grid key.
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if (IsNestedGrid)
                    return false;
                // The XPath searches all descendants of the columns node for any Action whose
                // Confirm attribute is "Conditional". Either that or new row selection makes the
                // key necessary.
                return GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count() > 0 || ShouldGenerateNewRowSelection();
            }
        }

        // Returns false outside a web form. Only the minimal-class or legacy multi-row flags
        // count, and the plain multiRow output does not affect the result. Paging must also be
        // OnePageAtATime.
        public override bool ShouldGenerateNewCheckAll()
        {
            bool multiRow;
            bool minimalClassMultiRow;
            bool legacyMultiRow;
            if (!(GetParent<WebFormNode>() is WebFormNode))
                return false;
            HasMultirrow(out multiRow, out minimalClassMultiRow, out legacyMultiRow);
            return (minimalClassMultiRow || legacyMultiRow) && GetPagingMode() == PagingMode.OnePageAtATime;
        }

        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            // Removes BusinessAnalysisViewNode from the allowed child types when it is not
            // supported for this grid.
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where(c => !c.Equals(typeof(BusinessAnalysisViewNode)));
            }

            return base.GetSupportChildsTypes();
        }

        // Returns an empty string when runtime column selection is off. Otherwise it returns an
        // image control using the "K2BSelectColumn" image that raises the SelectColumns event.
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!GetAllowRuntimeColumnSelectionValue())
                return string.Empty;

            Image columnSelectionIcon = Image.Get(GetPart<FormDesignerPart>().Model, "K2BSelectColumn");
            return WebForm.Image(GetControl("SelectColumns"), "K2BActionGridImage", Jalnora.Common.Framework.Resources.ResourceAccessor.GetImageSrc(columnSelectionIcon).ToString(), GetAddEventInvoke("SelectColumns"));
        }

        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings gridSettings;
            StringBuilder retValue;
            Dictionary<string, object> args;
            Dictionary<string, object> columnArgs;
            gridSettings = GetPart<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
            retValue = new StringBuilder();
            args = new Dictionary<string, object>(2);
            columnArgs = new Dictionary<string, object>(2);
            // Sorting is decided by precedence: row selection disables sorting, then
            // DisableGridSorting, then the GridSortable setting. With row selection, the selection
            // column also gets a fixed width of 20 with auto-resize off.
            if (ShouldIncludeRowSelection())
            {
                args.Add("Sortable", false);
                columnArgs.Add("ColAutoResize", false);
                columnArgs.Add("ColWidth", 20);
            }
            else if (gridSettings.DisableGridSorting)
            {
                args.Add("Sortable", false);
            }
            else
            {
                args.Add("Sortable", gridSettings.GridSortable);
            }
            if (CustomRender != null)
            {
                // A custom render is passed by its CodeName.
                args.Add("SflRender", CustomRender.CodeName);
            }
            args.Add("AllowSelection", AllowSelection);
            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop. Otherwise each
            // is added only when its own property is set.
            if (HasMultipleSelectionDragAndDrop())
            {
                args.Add("AllowDrag", true);
                args.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    args.Add("AllowDrag", true);
                if (AllowDrop)
                    args.Add("AllowDrop", true);
            }
            // Only SDT grids get a collection member.
            if (GridType == GridType_Enum.SDTGrid)
            {
                args.Add("SdtColMember", GetSDTCollection());
            }
            // The base table is passed only when BaseTrn is set and the grid type is
            // WithBaseTable.
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
            {
                args.Add("ControlBaseTable", BaseTrn.Get(GetPart<FormDesignerPart>().Model));
            }

            // Opens the wrapper table, row and first cell. With check-all, that first cell holds
            // the CheckAll variable and a new cell is opened for the grid.
            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                retValue.AppendLine(WebForm.BeginTable(GetControl("TableGridContainer"), gridSettings.GridContainerTableClass));
                retValue.AppendLine(WebForm.BeginRow());
                retValue.AppendLine(WebForm.BeginCell());
                if (ShouldGenerateNewCheckAll())
                {
                    retValue.AppendLine(WebForm.Variable(GetVariable("CheckAll"), gridSettings.CheckAllClass));
                    retValue.AppendLine(WebForm.EndCell());
                    retValue.AppendLine(WebForm.BeginCell());
                }
            }

            // The grid is written into whichever cell is currently open, or directly when no
            // wrapper is generated.
            retValue.AppendLine(WebForm.BeginGrid(GetControl("Grid"), GetMaxPagingRows().ToString(), conditions, orders, maxRows, HTMLSFL.BackColorStyle_Enum.Report, 1, 0, args));
            if (ShouldIncludeRowSelection())
            {
                // The ItemSelected variable is emitted before the other columns, so it becomes the
                // first grid column.
                retValue.AppendLine(WebForm.GridVariable(GetVariable("ItemSelected"), string.Empty, string.Empty, true, null, columnArgs));
            }
            retValue.AppendLine(GetChildByType<GridColumnsNode>().GenerateWebForm(webFormPart));
            retValue.AppendLine(WebForm.EndGrid());

            // This condition must match the one that opened the wrapper, or the table markup ends
            // up unbalanced. With only the order-by control, the sequence is: table, row, cell,
            // grid, end cell, new cell, order-by, end cell, end row, end table.
            if (ShouldGenerateNewCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    retValue.AppendLine(WebForm.EndCell());
                    retValue.AppendLine(WebForm.BeginCell());
                    // The "&amp;" escapes the ampersand inside the XML attribute, so each
                    // attribute value reads as &<variable name>.
                    retValue.AppendLine(string.Concat("<gxK2BOrderBy ControlName =\"", GetControl("OrderByUC"), "\" GridOrders=\"&amp;", GetVariable("GridOrders"), "\" SelectedOrderBy=\"&amp;", GetVariable("SelectedOrderBy"), "\" />"));
                }
                retValue.AppendLine(WebForm.EndCell());
                retValue.AppendLine(WebForm.EndRow());
                retValue.AppendLine(WebForm.EndTable());
            }
            return retValue.ToString();
        }
        #endregion //--> Region_Generator

        #region //--> SelectColumns
        // Keeps user parameters for the OrderByUCClick method declared in the class attributes.
        // Every other method defers to the base rule.
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            if (method.UserFunctionName == "OrderByUCClick")
                return true;

            return base.KeepUserParameters(method);
        }
        #endregion //--> SelectColumns
    }
}
