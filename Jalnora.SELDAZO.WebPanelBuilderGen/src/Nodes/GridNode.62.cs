/*
 * Describes a grid element of a web panel designer and turns it into form markup. The attributes
 * declare private variables, controls and events, each with a name template that contains an
 * {InternalName} placeholder. The property overrides decide which export, rendering and selection
 * options appear in the editor, and what value each of them starts with. GridWebForm writes the
 * grid in a fixed order. It may first open a one-row table with a check-all cell, then writes the
 * grid and its columns, and may end with an order-by control cell. Other members build a selection
 * summary from the grid items, write a column-selection image and decide whether a grid key is
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Properties.Link;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using kbc = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using Artech.Udm.Framework;

    // Several names passed to GetVariableName, GetControlName and GetMethodName below match keys
    // declared here, such as GridOrders, SelectedOrderBy, OrderByUC and SelectColumns.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Property, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    public class GridNode
        : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        #region IVisibilityPropertiesControls

        // The three export-detail properties follow ShouldGenerateExport, while Export itself
        // follows IsExportSupported. CustomRender needs an abstract layout on the root form. Any
        // other property name is left to the base class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "ExportLayout":
                case "GeneratedExportObjectName":
                case "ExportCondition":
                    {
                        return this.ShouldGenerateExport();
                    }
                    
                case "Export":
                    {
                        return this.IsExportSupported();
                    }
                    
                case "CustomRender":
                    {
                        // If the root node is not a WebFormNode, the as cast passes null to
                        // IsAbstractLayout.
                        return WebFormNode.IsAbstractLayout(this.Node.RootNode as WebFormNode);
                    }
                    
                case "GenerateOnLineActivateEvent":
                    {
                        // This reads AllowSelection from the property bag passed in, not from this
                        // node. The option therefore tracks whatever that bag holds at the time.
                        return propertyBag.GetPropertyValue<bool>("AllowSelection");
                    }
                    
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        // For the three property names handled here, the method returns true and sets value, even
        // when value stays null. Any other name goes to the base class, and its return value and
        // out value are passed through unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "ExportLayout":
                    {
                        value = null;
                        // When no default export layout is configured, value stays null, but the
                        // method still returns true.
                        if (GridExportHelper.DefaultExportLayout != null)
                        {
                            value = new KBObjectReference((KBObject)GridExportHelper.DefaultExportLayout);
                        }
                        break;
                    }
                    
                case "GeneratedExportObjectName":
                    {
                        // For example, a parent object named Customers and a grid named Grid1 give
                        // CustomersGrid1. That string replaces the <ObjectName> placeholder in the
                        // procedure name template.
                        string baseName = this.ParentObject.Name + Name;
                        value = Common.Properties.EditableProcedureValue.ObjectNameTemplate.Replace("<ObjectName>", baseName);

                        break;
                    }
                    
                case "AllowRuntimeColumnSelection":
                    {
                        // The default comes from the model-wide grid settings, not from this node.
                        value = GridSettings.Get(this.Node.Model).AllowRuntimeColumnSelection;
                        break;
                    }
                    
                default: 
                    {
                        return base.GetDefaultValue(propertyName, properties, out value);
                    }
                    
            }

            return true;
        }
        #endregion

        #region control-specific code

        #region Code generator

        // The summary is named after the grid with a _SelectionSummary suffix. It is inserted into
        // the designer before its container is set to Grid. It then gets one field per grid item,
        // in GridItems order. For example, Grid1 with three items yields Grid1_SelectionSummary
        // with three fields, each bound to its item's data item.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode summary = new SelectionSummaryNode(this, (FormDesignerPart)this.Node);
            summary.Name = Name + "_SelectionSummary";
            this.Node.InsertInDesigner(summary);
            summary.SetGridContainer(SelectionSummaryNode.GridSummaryRender_Enum.Grid);
            foreach (IGridItem gridItemNode in this.GridItems)
            {
                SelectionSummaryFieldNode fieldNode = new SelectionSummaryFieldNode(summary, (FormDesignerPart)this.Node);
                fieldNode.SetColumna(gridItemNode.GetDataItem());
                summary.Fields.Add(fieldNode);
            }
            return summary;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool KeepUserParameters(MethodDefAttribute method)
        {
            // Parameters of the order-by change event are always kept. Every other method follows
            // the base rule.
            if (method.Name == "OrderByUCClick")
            {
                return true;
            }
            return base.KeepUserParameters(method);

        }

        // Returns null in three cases: runtime column selection is off, the picker already sits in
        // the grid title, or the column-selection image is not in the model. Otherwise it returns
        // an image element bound to the SelectColumns control name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            if (!AllowRuntimeColumnSelection)
            {
                return null;
            }

            if (IsColumnSelectionInGridTitle())
            {
                return null;
            }

            kbc.Objects.Image imageBurger = (kbc.Objects.Image)KBObject.Get(webFormPart.Model, ObjClass.Image, new QualifiedName("K2BSelectColumn"));
            if (imageBurger == null)
            {
                return null;
            }

            Dictionary<string, object> Parameters = new Dictionary<string, object>();
            // The image carries the name of the SelectColumns event, declared above, under the
            // eventGX key.
            Parameters["eventGX"] = this.GetMethodName("SelectColumns");

            return WebLayoutHelper.Image(this.GetControlName("SelectColumns"), "K2BActionGridImage", imageBurger.GetFullyQualifiedName().ToString(), Parameters);
        }

        // Like the abstract-layout version, this checks whether K2BSelectColumn exists.
        // If the image is missing from the model, no picker is written. When the feature
        // is off, or the image is missing, it returns an empty string rather than null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            if (!AllowRuntimeColumnSelection)
            {
                return String.Empty;
            }
            kbc.Objects.Image imageBurger = (kbc.Objects.Image)KBObject.Get(this.Node.Model,
                                                               ObjClass.Image,
                                                               new QualifiedName("K2BSelectColumn"));
            if (imageBurger == null)
            {
                return String.Empty;
            }
            return WebFormHelper.Image(this.GetControlName("SelectColumns"), "K2BActionGridImage", imageBurger.GetFullyQualifiedName().ToString(), this.GetMethodName("SelectColumns"));
        }

        // The markup is built in this order: an optional wrapper opening, the grid start, an
        // optional selection variable column, the columns, the grid end, an optional order-by cell
        // and the wrapper closing. The wrapper opens and closes under the same condition, so its
        // table, row and cell tags stay balanced.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            WebPanelDesignerSettings panelSettings = ((FormDesignerPart)this.Node).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder grid = new StringBuilder();

            Dictionary<string, object> parameters = new Dictionary<string, object>(2);
            Dictionary<string, object> gridGridVariableParameters = new Dictionary<string, object>(2);

            // Sorting is chosen in order of precedence. Row selection forces Sortable off and
            // fixes the selection column at width 20 with no auto-resize. Otherwise
            // DisableGridSort forces it off, and failing that AutomaticGridSort decides. For
            // example, with no row selection, DisableGridSort false and AutomaticGridSort true,
            // Sortable is true.
            if (ShouldIncludeRowSelection())
            {
                parameters.Add("Sortable", false);
                gridGridVariableParameters.Add("ColAutoResize", false);
                gridGridVariableParameters.Add("ColWidth", 20);
            }
            else if (panelSettings.DisableGridSort)
            {
                parameters.Add("Sortable", false);
            }
            else
            {
                parameters.Add("Sortable", panelSettings.AutomaticGridSort);
            }

            if (CustomRender != null)
                parameters.Add("SflRender", CustomRender.RenderFunction);

            parameters.Add("AllowSelection", AllowSelection);

            // Multiple-selection drag and drop turns on both drag and drop whatever AllowDrag and
            // AllowDrop say. Otherwise each key is added only when its property is set, so an
            // unset one is left out rather than written as false.
            if (HasMultipleSelectionDragAndDrop())
            {
                parameters.Add("AllowDrag", true);
                parameters.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                    parameters.Add("AllowDrag", true);

                if (AllowDrop)
                    parameters.Add("AllowDrop", true);
            }

            // SDT grids get their collection member. Base-table grids get their table only when a
            // base transaction is set.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                parameters.Add("SdtColMember", GetSDTCollection());
            }

            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                parameters.Add("ControlBaseTable", BaseTrn.GetBaseTable(this.Node.Model));
            }

            // The wrapper opens a table, a row and a first cell. With check-all, that first cell
            // holds the check-all variable and a new cell opens for the grid. With order-by alone,
            // the grid sits in the first cell.
            if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
            {
                grid.Append(WebFormHelper.BeginTable(this.GetControlName("TableGridContainer"), panelSettings.WritePatternAsHandwritten));
                grid.Append(WebFormHelper.BeginRow());
                grid.Append(WebFormHelper.BeginCell());

                if (ShouldGenerateCheckAll())
                {
                    grid.Append(WebFormHelper.CheckAllVariable(this.GetVariableName("CheckAll"), panelSettings.CheckAllClass));
                    grid.Append(WebFormHelper.EndCell());
                    grid.Append(WebFormHelper.BeginCell());
                }
            }

            // Conditions, orders and maxRows pass straight into the grid start, with the Report
            // back color style.
            grid.Append(kbc.Helpers.WebForm.BeginGrid(this.GetControlName("Grid"), EditableLinesProp.ToString(), conditions, orders, maxRows, kbc.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 0, parameters));

            if (ShouldIncludeRowSelection())
            {
                // This selection column is written before the other columns, so it appears first,
                // using the width settings chosen above.
                grid.Append(kbc.Helpers.WebForm.GridVariable(this.GetVariableName("ItemSelected"), String.Empty, String.Empty, true, null, gridGridVariableParameters));
            }

            // Column markup comes from the GridColumnsNode child and is placed between the grid
            // start and end.
            grid.Append(this.GetChildByType<GridColumnsNode>().GetWebForm(webFormPart));
            grid.Append(WebFormHelper.EndGrid());

            // When order-by is generated, the grid cell is closed and a further cell opens for the
            // control. Then the last open cell, the row and the table are closed. With both
            // check-all and order-by there are three cells: check-all, grid and order-by.
            if (ShouldGenerateCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    grid.Append(WebFormHelper.EndCell());
                    grid.Append(WebFormHelper.BeginCell());
                    // The variables are referenced as &amp;Name because they sit inside an XML
                    // attribute. The bare & must be escaped as &amp; there.
                    grid.Append("<gxK2BOrderBy ControlName =\"" + this.GetControlName("OrderByUC") + "\" GridOrders=\"&amp;" + this.GetVariableName("GridOrders") + "\" SelectedOrderBy=\"&amp;" + this.GetVariableName("SelectedOrderBy") + "\" />");
                }

                grid.Append(WebFormHelper.EndCell());
                grid.Append(WebFormHelper.EndRow());
                grid.Append(WebFormHelper.EndTable());
            }

            return grid.ToString();
        }

        // Returns false when the root form uses the design system. Otherwise it returns true if
        // HasMultirrow reports either multi-row flag.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            if (WebFormNode.UsesDesignSystem(this.Node.RootNode as WebFormNode))
            {
                return false;
            }
            bool isTransaction;
            bool hasMultiRow;
            bool hasMultiRowAndNotTransaction;
            HasMultirrow(out isTransaction, out hasMultiRow, out hasMultiRowAndNotTransaction);
            return hasMultiRow || hasMultiRowAndNotTransaction;
        }

        // Nested grids never need a key. Any other grid needs one when a column action has
        // conditional confirmation or when new row selection is generated.
        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.IsNestedGrid)
                {
                    return false;
                }
                // The .// path searches every descendant of the columns node, and one matching
                // Action is enough.
                return this.GetChildByType<GridColumnsNode>().SelectElements(".//Action[@Confirm = \"Conditional\"]").Count > 0 || ShouldGenerateNewRowSelection();
            }
        }

        // When business analysis views are not supported for this grid, that node type is filtered
        // out of the allowed children. Otherwise the base list is returned as it is.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
            if (!BusinessAnalysisViewNode.IsSupported(this))
            {
                return base.GetSupportChildsTypes().Where(c => c != typeof(BusinessAnalysisViewNode));
            }
            return base.GetSupportChildsTypes();
        }

        #endregion
    }
}
