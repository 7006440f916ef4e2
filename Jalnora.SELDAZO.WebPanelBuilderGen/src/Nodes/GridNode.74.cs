/*
 * Generates the abstract web-form text for a grid node. It emits a simple-grid block whose
 * properties (sorting, selection, drag and drop, base table, SDT collection, row limit) come from
 * the node's own flags and the designer's WebPanelDesignerSettings. That block is optionally
 * wrapped in a one-row container table holding a check-all variable and an order-by user control.
 * When runtime column selection is on, it also appends one row per hideable column, pairing a text
 * block with a visibility variable. ShouldGenerateOrderByUserControl is consulted both when
 * opening and when closing the container table, so the begin and end markup stay balanced.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template below substitutes {InternalName}, so a grid named Orders yields, for example,
    // the variable GridOrders_Orders and the control OrderByUC_Orders, and two grids on one panel
    // get distinct generated names.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Region, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", isClientControl: false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Region, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", isClientControl: false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // Base content is appended first, so the column-selection rows land after whatever the
            // base class writes into sb.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);
            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> hideableAttributes;
                IEnumerable<VariableNode> hideableVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;
                // The three hideable sets are computed once and then tested per child with
                // Contains, so a column gets a row only if it is a direct child of the
                // GridColumnsNode and also in the matching set; rows follow the grid's column
                // order.
                GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);
                foreach (BaseDesignerNode baseDesignerNode in this.GetChildByType<GridColumnsNode>().Children)
                {
                    if (baseDesignerNode is AttributeNode && hideableAttributes.Contains(baseDesignerNode as AttributeNode))
                    {
                        AttributeNode attribute = baseDesignerNode as AttributeNode;
                        // Each hideable attribute becomes one row of two cells: a caption text
                        // block from RunTimeSelectionTextBlock, and the IsVisibleVariable variable
                        // with its label suppressed, both keyed by the attribute's generated name.
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.TextBlock(WebLayoutHelper.GetPropertyGenerator(attribute, "RunTimeSelectionTextBlock"), null, GetAttributeGeneratedName(attribute)));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.Variable(WebLayoutHelper.GetPropertyGenerator(attribute, "IsVisibleVariable"), null, GetAttributeGeneratedName(attribute), null, new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        }));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }

                    if (baseDesignerNode is VariableNode)
                    {
                        // Variables outside the hideable set are skipped with continue, so no row
                        // is emitted for them.
                        if (!hideableVariables.Contains(baseDesignerNode as VariableNode))
                        {
                            continue;
                        }

                        VariableNode variable = baseDesignerNode as VariableNode;
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // Variables take their caption from VarRunTimeSelectorTextBlock, a
                        // different property name from the one used for attributes.
                        sb.Append(WebLayoutHelper.TextBlock(WebLayoutHelper.GetPropertyGenerator(variable, "VarRunTimeSelectorTextBlock"), null, GetVariableGeneratedName(variable)));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.Variable(WebLayoutHelper.GetPropertyGenerator(variable, "IsVisibleVariable"), null, GetVariableGeneratedName(variable), null, new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        }));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    else
                    {
                        // Any child that is neither a VariableNode nor a hideable SDT variable is
                        // skipped here.
                        if (!(baseDesignerNode is SDTVariableNode) || !hideableSDTVariables.Contains(baseDesignerNode as SDTVariableNode))
                        {
                            continue;
                        }

                        SDTVariableNode sdtVariable2 = (SDTVariableNode)baseDesignerNode;
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // SDT variables get their generated name from the static
                        // WebModelPanelGenNaming helper and bind visibility through
                        // IsVisibleSDTVariable rather than IsVisibleVariable.
                        sb.Append(WebLayoutHelper.TextBlock(WebLayoutHelper.GetPropertyGenerator(sdtVariable2, "RunTimeSelectorTextBlock"), null, WebModelPanelGenNaming.GetSDTVariableGeneratedName(sdtVariable2)));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.Variable(WebLayoutHelper.GetPropertyGenerator(sdtVariable2, "IsVisibleSDTVariable"), null, WebModelPanelGenNaming.GetSDTVariableGeneratedName(sdtVariable2), null, new Dictionary<string, object>
                        {
                            { "labelPosition", "None" }
                        }));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Designer-wide settings supply the sorting choice, the theme classes and whether the
            // order-by user control is used.
            WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> gridProperties = new Dictionary<string, object>(2);
            bool hasSelection, hasActions, hasDragAndDrop;
            // HasMultirrow also reports selection, actions and drag and drop through out
            // parameters; only its return value is read here.
            bool hasMultirrow = HasMultirrow(out hasSelection, out hasActions, out hasDragAndDrop);
            // Sortable is chosen in order. A multi-row grid is never sortable and also gets
            // BackStyle 3. Otherwise the grid follows SortableGridColumns unless
            // UseOrderByUserControl is on, which forces false. Example: not multi-row,
            // UseOrderByUserControl false, SortableGridColumns true gives Sortable true.
            if (hasMultirrow)
            {
                gridProperties.Add("Sortable", false);
                gridProperties.Add("BackStyle", 3);
            }
            else if (!settingsProperties.UseOrderByUserControl)
            {
                gridProperties.Add("Sortable", settingsProperties.SortableGridColumns);
            }
            else
            {
                gridProperties.Add("Sortable", false);
            }

            gridProperties.Add("AllowSelection", AllowSelection);
            // Only SDT grids get a collection, and only base-table grids with a non-null BaseTrn
            // get ControlBaseTable, so a grid of neither kind carries neither key.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                gridProperties.Add("collection", GetSDTCollection());
            }

            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                gridProperties.Add("ControlBaseTable", WebLayoutHelper.GetControlBaseTable(BaseTrn, Part.Model));
            }

            gridProperties.Add("MaxRows", maxRows);
            // With multiple-selection drag and drop, both keys are set true regardless of the
            // node's own flags. Otherwise each key is added only when its flag is true, so a false
            // flag leaves the key absent rather than false.
            if (HasMultipleSelectionDragAndDrop())
            {
                gridProperties.Add("AllowDrag", true);
                gridProperties.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    gridProperties.Add("AllowDrag", true);
                }

                if (AllowDrop)
                {
                    gridProperties.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();
            // The theme class enum's text is the base; with AllowSelection on, a class named Grid
            // becomes "Grid_AllowSelection Grid".
            string tableClass = GridThemeClass.ToString();
            if (AllowSelection)
            {
                tableClass = "Grid_AllowSelection " + tableClass;
            }

            // The container table is opened only when a check-all box or the order-by control is
            // needed. Once opened, a first cell is started and the grid is written into whichever
            // cell is open last.
            if (this.ShowMultirrowCheckAll() || ShouldGenerateOrderByUserControl())
            {
                sb.Append(WebLayoutHelper.BeginTable(GetWebAbstractModelGeneratedName("TableGridContainer"), settingsProperties.GridContainerThemeClass));
                sb.Append(WebLayoutHelper.BeginRow());
                sb.Append(WebLayoutHelper.BeginCell());
                // The check-all variable takes the first cell, which is closed and replaced by a
                // new cell so the grid sits in the second cell.
                if (this.ShowMultirrowCheckAll())
                {
                    Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
                    checkAllProperties["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(GetVariableDefGeneratedName("CheckAll"), settingsProperties.CheckAllThemeClass, "", null, checkAllProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                }
            }

            sb.Append(WebLayoutHelper.BeginSimpleGrid(GetWebAbstractModelGeneratedName("Grid"), tableClass, conditions, orders, gridProperties));
            // Multi-row grids get a leading fixed 20-wide checkbox column bound to the
            // ItemSelected variable, written before the regular columns so it is the first column.
            if (hasMultirrow)
            {
                Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
                checkBoxProperties["ColAutoResize"] = false;
                checkBoxProperties["ColWidth"] = 20;
                checkBoxProperties["Height"] = 17;
                checkBoxProperties["ColVisible"] = true;
                checkBoxProperties["ColumnClass"] = settingsProperties.CheckBoxColumnThemeClass;
                sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableDefGeneratedName("ItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties));
            }

            sb.Append(GetColumnsAbstractWebForm(this.GetChildByType<GridColumnsNode>(), webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());
            // Same condition as the opening test, so the BeginTable, BeginRow and BeginCell above
            // are matched here. When the order-by control is generated, the grid's cell is closed
            // and the control gets a further cell after it.
            if (this.ShowMultirrowCheckAll() || ShouldGenerateOrderByUserControl())
            {
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());
                    Dictionary<string, object> orderByProperties = new Dictionary<string, object>();
                    // The & prefix marks the value as a reference to the generated GridOrders and
                    // SelectedOrderBy variables declared on the class, so the control reads and
                    // writes those variables.
                    orderByProperties["GridOrders"] = "&" + GetVariableDefGeneratedName("GridOrders");
                    orderByProperties["SelectedOrderBy"] = "&" + GetVariableDefGeneratedName("SelectedOrderBy");
                    sb.Append(WebLayoutHelper.UserControl(Part.Model, GetWebAbstractModelGeneratedName("OrderByUC"), "K2BOrderBy", orderByProperties));
                }

                sb.Append(WebLayoutHelper.EndCell());
                sb.Append(WebLayoutHelper.EndRow());
                sb.Append(WebLayoutHelper.EndTable());
            }

            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            // The checks below run in order and any failure returns false: the root WebFormNode
            // must allow the order-by control, the designer settings must enable it, and the grid
            // must have an OrdersNode with ShowOrders set.
            WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
            if (!(((FormDesignerPart)Part).RootNode as WebFormNode).AllowOrderByUserControl)
            {
                return false;
            }

            if (!settingsProperties.UseOrderByUserControl)
            {
                return false;
            }

            if (ordersNode == null || !ordersNode.ShowOrders)
            {
                return false;
            }

            // At least one order option must have a non-null Source that is, by reference, an
            // attribute in GridAttributes or a variable in GridVariables. An option whose source
            // is not shown in the grid does not count, and with no options Any returns false.
            return ordersNode.GecyviLorptions().Any((OrderOption orderOption) =>
                orderOption.Source != null
                && (GridAttributes.Any((IGridAttributeNode a) => a.Attribute == orderOption.Source as AttributeNode)
                    || GridVariables.Any((IGridVariableNode v) => v.Variable == orderOption.Source as VariableNode)));
        }
    }
}
