/*
 * Builds the abstract web-form markup for a grid node in a generated web panel: a settings section
 * with runtime column-visibility selectors, and the grid itself. The grid markup is optionally
 * wrapped in a one-row table holding a check-all variable and an order-by user control.
 * GetGridAbstractWebForm reads designer settings and node properties into the grid's parameters
 * and opens the grid. It adds a checkbox column for multirow grids, delegates the column markup to
 * the GridColumnsNode child, and then closes everything it opened.
 * ShouldGenerateOrderByUserControl decides whether the order-by cell is emitted, and it is
 * evaluated again at close time so the table open and close conditions match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below embeds {InternalName}, so the order control, variables and events
    // generated for one grid stay distinct from those of another grid in the same panel.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        #region Abstract Form

        // Adds one two-cell row per hideable column to the settings section: a label, then the
        // column's visibility variable. Rows follow the column order from
        // GridColumnsNode.GetOrderedItems, and nothing extra is added when
        // AllowRuntimeColumnSelection is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The base content is written first, so the selector rows come after it in the same
            // StringBuilder.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            // Only look for visible flags if the Allow Runtime Column Selection property is enabled
            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> hideableAttributes;
                IEnumerable<VariableNode> hideableVariables;
                IEnumerable<SDTVariableNode> hideableSdts;

                // GetHideableColumns splits the hideable columns by kind; membership in these sets
                // is what filters the loop below, so columns that are not hideable produce no row.
                this.GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSdts);

                // Walking the ordered items instead of the three sets keeps the selector rows in
                // the same order as the grid columns.
                using (IEnumerator<BaseDesignerNode> orderedItemsEnumerator = this.GetChildByType<GridColumnsNode>().GetOrderedItems().GetEnumerator())
                {
                    while (orderedItemsEnumerator.MoveNext())
                    {
                        BaseDesignerNode column = orderedItemsEnumerator.Current;

                        // Define attribute variable and label if this will be used as runtime selectors
                        if (column is AttributeNode && hideableAttributes.Contains(column as AttributeNode))
                        {
                            // Attribute columns take their label text from
                            // RunTimeSelectionTextBlock and their variable from IsVisibleVariable.
                            // labelPosition None keeps the variable from drawing its own label,
                            // since the label already sits in the first cell.
                            AttributeNode currentAttr = column as AttributeNode;
                            sb.Append(WebLayoutHelper.TableRow());
                            sb.Append(WebLayoutHelper.TableCell());
                            sb.Append(WebLayoutHelper.Label(currentAttr.GetPropertyValue("RunTimeSelectionTextBlock").ToString(), null, currentAttr.GetVariableName()));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.TableCell());
                            Dictionary<string, object> parms;
                            parms = new Dictionary<string, object>();
                            parms["labelPosition"] = "None";
                            sb.Append(WebLayoutHelper.Variable(currentAttr.GetPropertyValue("IsVisibleVariable").ToString(), null, currentAttr.GetVariableName(), null, parms));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.CloseTableRow());
                        }

                        // Define variable and label if this will be used as runtime selectors
                        if (column is VariableNode && hideableVariables.Contains(column as VariableNode))
                        {
                            // Variable columns use the VarRunTimeSelectorTextBlock key for the
                            // label, which differs from the key used for attributes.
                            VariableNode currentVar = column as VariableNode;
                            sb.Append(WebLayoutHelper.TableRow());
                            sb.Append(WebLayoutHelper.TableCell());
                            sb.Append(WebLayoutHelper.Label(currentVar.GetPropertyValue("VarRunTimeSelectorTextBlock").ToString(), null, currentVar.GetVariableName()));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.TableCell());
                            Dictionary<string, object> parms;
                            parms = new Dictionary<string, object>();
                            parms["labelPosition"] = "None";
                            sb.Append(WebLayoutHelper.Variable(currentVar.GetPropertyValue("IsVisibleVariable").ToString(), null, currentVar.GetVariableName(), null, parms));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.CloseTableRow());
                        }

                        // Define Sdt variable if this will be used as runtime selectors
                        if (column is SDTVariableNode && hideableSdts.Contains(column as SDTVariableNode))
                        {
                            // SDT columns use GetVariableInternalName rather than GetVariableName,
                            // and read their visibility variable from IsVisibleSDTVariable.
                            SDTVariableNode currentSdtVar = column as SDTVariableNode;
                            sb.Append(WebLayoutHelper.TableRow());
                            sb.Append(WebLayoutHelper.TableCell());
                            sb.Append(WebLayoutHelper.Label(currentSdtVar.GetPropertyValue("RunTimeSelectorTextBlock").ToString(), null, currentSdtVar.GetVariableInternalName()));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.TableCell());
                            Dictionary<string, object> parms;
                            parms = new Dictionary<string, object>();
                            parms["labelPosition"] = "None";
                            sb.Append(WebLayoutHelper.Variable(currentSdtVar.GetPropertyValue("IsVisibleSDTVariable").ToString(), null, currentSdtVar.GetVariableInternalName(), null, parms));
                            sb.Append(WebLayoutHelper.CloseTableCell());
                            sb.Append(WebLayoutHelper.CloseTableRow());
                        }
                    }
                }
            }
        }

        // Returns the grid markup, passing orders, conditions and maxRows through to the grid. An
        // outer table is added only when a runtime order selector or the order-by control is
        // needed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            // The designer settings drive sortability, the text-block layout of the outer table,
            // the command class of the check-all variable and the checkbox column class.
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)KBWebPart).GetSettingsProperties<WebPanelDesignerSettings>();

            Dictionary<string, object> checkboxParms = new Dictionary<string, object>(2);
            Dictionary<string, object> gridColumnsParms = new Dictionary<string, object>(2);

            bool MultirowGridExpanderControlName;
            bool MultirowGridExpanderConditionVariableName;
            bool MultirowGridExpanderConditionAttributeName;

            // Only the returned flag is used here; the three out values are not read afterwards.
            bool isMultirrow = HasMultirrow(out MultirowGridExpanderControlName, out MultirowGridExpanderConditionVariableName, out MultirowGridExpanderConditionAttributeName);
            // Multirow grids turn off header sorting and set BackStyle 3, because they get an
            // extra checkbox column.
            if (isMultirrow)
            {
                checkboxParms.Add("Sortable", false);
                checkboxParms.Add("BackStyle", 3);

                gridColumnsParms.Add("ColAutoResize", false);
                gridColumnsParms.Add("ColWidth", 20);
            }
            else if (!webPanelDesignerSettings.CheckEnableGridOrderable())
            {
                // When grid ordering is not enabled, header sorting follows the IsSortable
                // setting.
                checkboxParms.Add("Sortable", webPanelDesignerSettings.IsSortable);
            }
            else
            {
                // When grid ordering is enabled, header sorting is turned off; ordering is then
                // left to the order-by control that ShouldGenerateOrderByUserControl may add.
                checkboxParms.Add("Sortable", false);
            }
            checkboxParms.Add("AllowSelection", AllowSelection);
            // SDT grids get their collection. Base-table grids get the transaction name, resolved
            // through InheritFromParent against the knowledge base, and only when BaseTrn is set.
            if (GridType == GridType_Enum.SDTGrid)
                checkboxParms.Add("collection", this.GetSDTCollection());
            if (BaseTrn != null && GridType == GridType_Enum.WithBaseTable)
                checkboxParms.Add("ControlBaseTable", KBObject.Get(this.KBModel, BaseTrn).InheritFromParent(((FormDesignerPart)this.KBWebPart).KnowledgeBase).Name);
            checkboxParms.Add("MaxRows", maxRows);

            // Multiple-selection drag and drop forces both flags on; otherwise each flag is added
            // only when its own property is true, so an absent key leaves the grid's default.
            if (HasMultipleSelectionDragAndDrop())
            {
                checkboxParms.Add("AllowDrag", true);
                checkboxParms.Add("AllowDrop", true);
            }
            else
            {
                if (AllowDrag)
                {
                    checkboxParms.Add("AllowDrag", true);
                }
                if (AllowDrop)
                {
                    checkboxParms.Add("AllowDrop", true);
                }
            }

            StringBuilder sb = new StringBuilder();

            // With AllowSelection on, the class list becomes "Grid_AllowSelection " followed by
            // the DynamicGrid value, separated by a single space.
            string orderGridType = DynamicGrid.ToString();

            if (AllowSelection)
            {
                orderGridType = "Grid_AllowSelection " + orderGridType;
            }

            // The outer table and its first cell open here. The same condition is tested again
            // after the grid so the table is closed exactly when it was opened.
            if (HasRuntimeOrderSelector() || ShouldGenerateOrderByUserControl())
            {
                sb.Append(WebLayoutHelper.Table(this.GetPropertyValue<string>("TableGridContainer"), webPanelDesignerSettings.GetTextBlockLayout()));
                sb.Append(WebLayoutHelper.TableRow());
                sb.Append(WebLayoutHelper.TableCell());
                // With a runtime order selector, the first cell holds the unlabeled CheckAll
                // variable and a second cell is opened for the grid; otherwise the grid shares the
                // first cell.
                if (HasRuntimeOrderSelector())
                {
                    Dictionary<string, object> checkboxVariableParms;

                    checkboxVariableParms = new Dictionary<string, object>();
                    checkboxVariableParms["labelPosition"] = "None";
                    sb.Append(WebLayoutHelper.Variable(this.GetPropertyValue<string>("CheckAll"), webPanelDesignerSettings.CommandClass, "", null, checkboxVariableParms));
                    sb.Append(WebLayoutHelper.CloseTableCell());
                    sb.Append(WebLayoutHelper.TableCell());
                }
            }

            // The grid is written into whichever cell is currently open, or at top level when no
            // outer table was started.
            sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetPropertyValue<string>("Grid"), orderGridType, conditions, orders, checkboxParms));

            // The ItemSelected checkbox column goes in before the regular columns, so it is the
            // first grid column, with a fixed width of 20, a height of 17 and the settings'
            // checkbox column class.
            if (isMultirrow)
            {
                Dictionary<string, object> checkboxColumnParms;

                checkboxColumnParms = new Dictionary<string, object>();
                checkboxColumnParms["ColAutoResize"] = false;
                checkboxColumnParms["ColWidth"] = 20;
                checkboxColumnParms["Height"] = 17;
                checkboxColumnParms["ColVisible"] = true;
                checkboxColumnParms["ColumnClass"] = webPanelDesignerSettings.CheckBoxColumnClass;
                string CheckBoxInGrid = this.GetPropertyValue<string>("ItemSelected");
                sb.Append(WebLayoutHelper.SimpleGridVariable(CheckBoxInGrid, "CheckBoxInGrid", "", null, checkboxColumnParms));
            }

            // Column markup comes from the GridColumnsNode child and must sit between
            // BeginSimpleGrid and EndSimpleGrid.
            sb.Append(this.GetChildByType<GridColumnsNode>().GetAbstractWebForm(webFormPart));
            sb.Append(WebLayoutHelper.EndSimpleGrid());

            if (HasRuntimeOrderSelector() || ShouldGenerateOrderByUserControl())
            {
                // The order-by control goes in a new cell to the right of the grid. Its GridOrders
                // and SelectedOrderBy parameters are variable references, for example a GridOrders
                // property of GridOrders_X becomes "&GridOrders_X".
                if (ShouldGenerateOrderByUserControl())
                {
                    sb.Append(WebLayoutHelper.CloseTableCell());
                    sb.Append(WebLayoutHelper.TableCell());

                    Dictionary<string, object> orderByUCParms;

                    orderByUCParms = new Dictionary<string, object>();
                    orderByUCParms["GridOrders"] = "&" + this.GetPropertyValue<string>("GridOrders");
                    orderByUCParms["SelectedOrderBy"] = "&" + this.GetPropertyValue<string>("SelectedOrderBy");
                    sb.Append(WebLayoutHelper.UserControl(KBModel, this.GetPropertyValue<string>("OrderByUC"), "SELDAZOOrderBy", orderByUCParms));
                }

                // Close outer table container
                sb.Append(WebLayoutHelper.CloseTableCell());
                sb.Append(WebLayoutHelper.CloseTableRow());
                sb.Append(WebLayoutHelper.CloseTable());
            }
            return sb.ToString();
        }

        // Returns true only when all of these hold: the Variables part has a WebFormNode child,
        // grid ordering is enabled in the settings, an OrdersNode child exists, and at least one
        // of its GecyviLorptions entries has non-null Values. In addition, the grid must have an
        // attribute or a variable whose RuntimeSelectorControl is not NONE.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShouldGenerateOrderByUserControl()
        {
            WebPanelDesignerSettings webPanelDesignerSettings = ((FormDesignerPart)KBWebPart).GetSettingsProperties<WebPanelDesignerSettings>();
            OrdersNode orderNode = this.GetChildByType<OrdersNode>();
            if (this.KBWebPart.GetObjectPartOfType(PartType_Enum.Variables).ChildNodes.OfType<WebFormNode>().Any() && webPanelDesignerSettings.CheckEnableGridOrderable())
            {
                if (orderNode != null && orderNode.GecyviLorptions().Any(or =>
                {
                    // Entries without Values are skipped, so an order list made only of such
                    // entries yields false.
                    if (or.GetPropertyValue<IEnumerable<BaseDesignerNode>>("Values") == null)
                    {
                        return false;
                    }

                    // This column check does not depend on the entry, so once any entry has Values
                    // the answer rests on the grid's columns alone. Attributes are checked first,
                    // and variables only when no attribute qualifies.
                    bool hasSorteableAttribute = GridAttributes.Any(abv => abv.GetPropertyValue("RuntimeSelectorControl").ToString() != GRuntimeSelectorControl.NONE.ToString());
                    if (!hasSorteableAttribute)
                    {
                        // Search RuntimeOrder property 
                        bool hasSortableVariable = GridVariables.Any(abw => abw.GetPropertyValue("RuntimeSelectorControl").ToString() != GRuntimeSelectorControl.NONE.ToString());
                        return hasSortableVariable;
                    }
                    else
                    {
                        return true;
                    }
                }))
                {
                    return true;
                }
            }
            // This is also reached when the Variables part has no WebFormNode or grid ordering is
            // disabled, without the order entries being inspected.
            return false;
        }
        #endregion
    }
}
