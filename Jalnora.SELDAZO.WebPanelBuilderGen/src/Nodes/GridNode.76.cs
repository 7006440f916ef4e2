/*
 * Builds the abstract web-form markup for a grid node and the rows of its runtime column-selection
 * panel. GetGridAbstractWebForm fills an attribute dictionary for the grid from designer settings
 * and node flags, emits the grid with its child columns, and wraps it in a container table when a
 * check-all variable or an order-by user control must sit beside it. Both that wrapping and the
 * order-by cell depend on ShouldGenerateOrderByUserControl, which is called again at each decision
 * point rather than cached. The Begin and End helper calls are appended in matched pairs, so the
 * order of appends fixes the nesting of the markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Connector;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Grid node.
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Control, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Control, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Control, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        /// <summary>
        /// Returns the html fragment that represents the grid
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <param name="orders"></param>
        /// <param name="conditions"></param>
        /// <param name="maxRows"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // Settings are read once here and supply the designer-level Sortable flag and the
            // ResponsiveSizes value used for every cell and column below.
            WebPanelDesignerSettings settings = WebPanel.GetSettingsProperties<WebPanelDesignerSettings>();
            Dictionary<string, object> att2 = new Dictionary<string, object>(2);
            Dictionary<string, object> att3 = new Dictionary<string, object>(2);

            bool anyActiveMultirowAttributes, anyActiveMultirowVariables, anyActiveMultirowSDTs;
            // Sortable is chosen by precedence: active multirow wins, then arrow navigation, then
            // the designer setting. For example, with settings.Sortable true and multirow active,
            // the grid gets Sortable false.
            bool anyActiveMultirow = this.HasMultirrow(out anyActiveMultirowAttributes, out anyActiveMultirowVariables, out anyActiveMultirowSDTs);
            if (anyActiveMultirow)
            {
                att2.Add("Sortable", false);
                att2.Add("BackStyle", 3);
                att3.Add("ColAutoResize", false);
                att3.Add("ColWidth", 20);
            }
            else if (this.AllowArrowNavigation())
            {
                att2.Add("Sortable", false);
            }
            else
            {
                att2.Add("Sortable", settings.Sortable);
            }

            att2.Add("AllowSelection", AllowSelection); 

            // Only SDT grids receive a collection attribute; other grid types leave the key
            // absent.
            if (GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                att2.Add("collection", this.GetSDTCollection());
            }

            // The base table is added only when a base transaction is set and the grid type is
            // WithBaseTable; the object is looked up in the model by the key of the transaction's
            // main part.
            if (BaseTrn != null && GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                att2.Add("ControlBaseTable", KbObject.Get(Model, TrnUtil.DesignModel.GetTransaction(BaseTrn).Main.Key.ToString()));
            }
            att2.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both drag and drop on. Otherwise each flag
            // is added only when set, so a false value leaves the key out of the dictionary rather
            // than writing false.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                att2.Add("AllowDrag", true);
                att2.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    att2.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    att2.Add("AllowDrop", true);
                }
            }
            StringBuilder tableGrid = new StringBuilder();
            string gridType = this.GridType.ToString();
            // The selection marker is prefixed to the grid type name, so AllowSelection on a
            // WithBaseTable grid yields "Grid_AllowSelection WithBaseTable".
            if (this.AllowSelection)
            {
                gridType = "Grid_AllowSelection " + gridType;
            }
            // The grid is placed inside a container table only when something must be laid out
            // next to it. The same condition at the end closes that container, so both checks must
            // stay identical or the cells, row and table will not balance.
            if (this.HasMultiRowCheckBox() || this.ShouldGenerateOrderByUserControl())
            {
                tableGrid.Append(WebLayoutHelper.BeginResponsiveCell(base.TableGridContainer.Get(WebPanel, ".ResponsiveCell"), this.Responsive, settings.ResponsiveSizes));
                tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel, ".BeginCell"));
                tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel));
                // The check-all variable gets its own cell with its label suppressed; that cell is
                // closed and a new one opened so the grid starts in the following cell.
                if (this.HasMultiRowCheckBox())
                {
                    Dictionary<string, object> att4 = new Dictionary<string, object>();
                    att4["labelPosition"] = "None"; 
                    tableGrid.Append(WebLayoutHelper.Variable(Get("CheckAll"), settings.ResponsiveSizes, "", null, att4));
                    tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel, ".EndCell"));
                    tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel, ".BeginCell"));
                }
            }
            // Everything appended from here until EndSimpleGrid becomes part of the grid, so the
            // multirow checkbox column comes before every child column.
            tableGrid.Append(WebLayoutHelper.BeginSimpleGrid(base.TableGrid.Get(WebPanel), gridType, conditions, orders, att2));

            // Multirow grids get a leading selection checkbox column with a fixed width of 20 and
            // a height of 17, and auto-resize turned off so that width is kept.
            if (anyActiveMultirow)
            {
                Dictionary<string, object> att4 = new Dictionary<string, object>();
                att4["ColAutoResize"] = false;
                att4["ColWidth"] = 20;
                att4["Height"] = 17;
                att4["ColVisible"] = true;
                att4["ColumnClass"] = settings.ResponsiveSizes;
                tableGrid.Append(WebLayoutHelper.SimpleGridVariable(Get("ItemSelected"), "CheckBoxInGrid", "", null, att4));
            }

            // The child columns markup is produced by the helper from this node's children against
            // the given web form part and inserted between the grid's begin and end markers.
            ChildNodeAttributesUtils children = new ChildNodeAttributesUtils(this, webFormPart);
            tableGrid.Append(children.ColumnsAppendix());
            tableGrid.Append(WebLayoutHelper.EndSimpleGrid());

            if (this.HasMultiRowCheckBox() || this.ShouldGenerateOrderByUserControl())
            {
                // The order-by control gets its own cell after the grid. It can still be generated
                // when multirow has forced the grid's own Sortable to false, because the check
                // below reads the designer setting rather than the grid attribute.
                if (this.ShouldGenerateOrderByUserControl())
                {
                    tableGrid.AppendLine(base.TableGridContainer.Get(this.WebPanel, ".EndCell"));
                    tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel, ".BeginCell"));
                    Dictionary<string, object> att5 = new Dictionary<string, object>();
                    // The control properties reference variables, so each resolved name is
                    // prefixed with an ampersand; a name such as X becomes &X.
                    att5["GridOrders"] = "&" + Get("GridOrders");
                    att5["SelectedOrderBy"] = "&" + Get("SelectedOrderBy");
                    tableGrid.Append(WebLayoutHelper.UserControl(WebPanel.Model, base.OrderByUC.Get(WebPanel), "K2BOrderBy", att5));
                }
                // This closes whichever cell is open last: the grid's cell, or the order-by cell
                // when that control was added. It then ends the row and the container table.
                tableGrid.AppendLine(base.TableGridContainer.Get(WebPanel, ".EndCell"));
                tableGrid.AppendLine(WebLayoutHelper.EndRow());
                tableGrid.AppendLine(WebLayoutHelper.EndTable());
            }
            return tableGrid.ToString();
        }


        // Appends the base settings content first, then, when runtime column selection is allowed,
        // one row per hideable column holding its caption text block and an unlabeled visibility
        // variable. Rows follow the order of the grid columns node's children, not the order of
        // the hideable lists. Attribute, plain variable and SDT variable columns each use their
        // own control names; the SDT visibility control is IsVisibleSDTVariable. A column missing
        // from its hideable list gets no row. Membership is tested with Enumerable.Contains, a
        // linear scan of the list for each column.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, System.Text.StringBuilder sb)
        {
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> visibleAttributes;
                IEnumerable<VariableNode> visibleVariables;
                IEnumerable<SDTVariableNode> visibleSDTVariables;
                // The three lists returned here decide which columns the user may hide; any other
                // column type is never matched below.
                GetHideableColumns(out visibleAttributes, out visibleVariables, out visibleSDTVariables);

                foreach (BaseDesignerNode columnNode in base.GetChildByType<GridColumnsNode>().Children)
                {
                    if (columnNode is AttributeNode && visibleAttributes.Contains(columnNode as AttributeNode))
                    {
                        AttributeNode attributeNode = columnNode as AttributeNode;
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.TextBlock(attributeNode.Get("RunTimeSelectionTextBlock"), null, attributeNode.Name));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        Dictionary<string, object> att = new Dictionary<string, object>();
                        att["labelPosition"] = "None";
                        sb.Append(WebLayoutHelper.Variable(attributeNode.Get("IsVisibleVariable"), null, attributeNode.Name, null, att));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    if (columnNode is VariableNode && visibleVariables.Contains(columnNode as VariableNode))
                    {
                        VariableNode variableNode = columnNode as VariableNode;
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.TextBlock(variableNode.Get("VarRunTimeSelectorTextBlock"), null, variableNode.Name));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        Dictionary<string, object> att = new Dictionary<string, object>();
                        att["labelPosition"] = "None";
                        sb.Append(WebLayoutHelper.Variable(variableNode.Get("IsVisibleVariable"), null, variableNode.Name, null, att));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    if (columnNode is SDTVariableNode && visibleSDTVariables.Contains(columnNode as SDTVariableNode))
                    {
                        SDTVariableNode sdtVariableNode = columnNode as SDTVariableNode;
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        sb.Append(WebLayoutHelper.TextBlock(sdtVariableNode.Get("RunTimeSelectorTextBlock"), null, sdtVariableNode.Name));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        Dictionary<string, object> att = new Dictionary<string, object>();
                        att["labelPosition"] = "None";
                        sb.Append(WebLayoutHelper.Variable(sdtVariableNode.Get("IsVisibleSDTVariable"), null, sdtVariableNode.Name, null, att));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                }
            }
        }
        #region Internal Methods
        /// <summary>
        /// Gets a value indicating whether a "Order By" user control should be generated
        /// </summary>
        /// <returns>True if user control should be generated, False otherwise</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            // Returns true only when an Orders child exists, the designer's Sortable setting is
            // on, and at least one order entry resolves to an attribute among GridAttributes or a
            // variable among GridVariables. A missing Orders child, Sortable off, or no entries
            // all return false.
            WebPanelDesignerSettings settings = WebPanel.GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();

            if (ordersNode != null && settings.Sortable)
            {
                // Any stops at the first entry that resolves, and within an entry the variable
                // lookup runs only when the attribute lookup returns null.
                return ordersNode.GecyviLorptions().Any((or) => { return or.GetAttrNode(GridAttributes) != null || or.GetVarNode(GridVariables) != null; });
            }
            return false;
        }
        #endregion
    }
}
