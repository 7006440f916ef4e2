/*
 * Generates script text for a grid node in a web panel designer: code run at grid start, the
 * handler for the order-by user control, and the code that loads the list of columns a user may
 * hide or show. Each generator method builds lines in a StringBuilder, naming script members
 * through GetReference keys. The order-by methods run only when ShouldGenerateOrderByUserControl
 * is true, and column loading only when AllowRuntimeColumnSelection is true. The two public
 * generators return null when their feature is off, instead of an empty string.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Services;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare hidden methods, variables and controls by key, each with a name
    // template that contains {InternalName}. The keys OrderByUC, SelectedOrderBy, GridOrder and
    // GridOrders used with GetReference below are among them; Grid, OrderedBy, CurrentPage and
    // GridSettingsOrderedBy are not.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Structure, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Structure, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Structure, ControlVisibilityType_Enum.Hidden, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Structure, ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // Extends the base grid start code with a GridOrders list that maps each sortable column
        // to its ascending and descending entries in the grid's orders.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            // The base code is written first, so the order-by lines always follow it and are
            // skipped together when the feature is off.
            base.AppendGridStartEventCode(sb);

            if (!ShouldGenerateOrderByUserControl())
                return;

            sb.AppendLine();
            // Links the order-by control to the grid by its internal name before the column list
            // is built.
            sb.AppendLine($"{GetReference("OrderByUC")}.GridControlName = {GetReference("Grid")}.InternalName");
            sb.AppendLine($"&{GetReference("GridOrders")} = new()");

            // Counts only columns that have at least one matching order, so it is a 1-based
            // position among sortable columns, not among all columns.
            var gridColumnIndex = 0;

            foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>())
            {
                // FindIndex returns -1 when nothing matches, so -1 marks "no such order" in the
                // generated script as well.
                int isAscOrder = -1;
                int isDescOrder = -1;

                // Only attribute and variable columns are matched; any other child type keeps both
                // indexes at -1 and is skipped below.
                switch (node)
                {
                    case AttributeNode attributeNode:
                        // An order matches by kind (ascending or descending value) and by
                        // reference to this same column node. Each index is the order's position
                        // in the list that GecyviLorptions returns.
                        isAscOrder = GetChildByType<OrdersNode>().GecyviLorptions()
                            .FindIndex(order => order.IsAttributeValue && order.Attribute == attributeNode);

                        isDescOrder = GetChildByType<OrdersNode>().GecyviLorptions()
                            .FindIndex(order => order.IsAttributeValueDesc && order.Attribute == attributeNode);
                        break;
                    case VariableNode varNodeChild:
                        isAscOrder = GetChildByType<OrdersNode>().GecyviLorptions()
                            .FindIndex(order => order.IsVariableValue && order.Variable == varNodeChild);

                        isDescOrder = GetChildByType<OrdersNode>().GecyviLorptions()
                            .FindIndex(order => order.IsVariableValueDesc && order.Variable == varNodeChild);
                        break;
                }

                // Example: columns A (no order), B (ascending order at index 0) and C (descending
                // order at index 2). A is skipped. B is written with index 1, Ascending 0 and
                // Descending -1. C is written with index 2, Ascending -1 and Descending 2.
                if (isAscOrder == -1 && isDescOrder == -1)
                    continue;

                gridColumnIndex++;
                // One GridOrder variable is reused: it is recreated, filled and added to
                // GridOrders on each pass.
                sb.AppendLine($"&{GetReference("GridOrder")} = new()");
                sb.AppendLine($"&{GetReference("GridOrder")}.AscendingOrder = {isAscOrder}");
                sb.AppendLine($"&{GetReference("GridOrder")}.DescendingOrder = {isDescOrder}");
                sb.AppendLine($"&{GetReference("GridOrder")}.GridColumnIndex = {gridColumnIndex}");
                sb.AppendLine($"&{GetReference("GridOrders")}.Add(&{GetReference("GridOrder")})");
            }
        }


        // Builds the body of the OrderByChanged event. It stores the chosen order, then refreshes
        // the grid or moves it back to the first page, depending on the grid type and the form
        // pattern.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (!ShouldGenerateOrderByUserControl())
                return null;

            var sb = new StringBuilder();

            // Copies the control's selection into OrderedBy before the refresh, so the reload uses
            // the new order.
            sb.AppendLine($"&{GetReference("OrderedBy")} = &{GetReference("SelectedOrderBy")}");

            // The order is saved to grid settings only when both grid settings and the order-by UI
            // are in use.
            if (HasGridSettings && ShouldGenerateOrderByUI())
                sb.AppendLine($"&{GetReference("GridSettingsOrderedBy")} = &{GetReference("OrderedBy")}");

            BaseGridNode.GridType_Enum gridType = this.GridType;
            Settings.WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)FormDesigner).GetSettingsProperties<Settings.WebPanelDesignerSettings>();

            // For these grid types, "GoToFirstPage" resets CurrentPage to 1 and then still calls
            // Refresh, instead of calling FirstPage.
            if (gridType == BaseGridNode.GridType_Enum.None || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                if (settingsProperties.WebFormPatternName.Equals("GoToFirstPage"))
                    sb.AppendLine($"&{GetReference("CurrentPage")} = 1");

                sb.AppendLine($"{GetReference("Grid")}.Refresh()");
            }
            else if ((gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.SDTGrid)
                && settingsProperties.WebFormPatternName.Equals("GoToFirstPage"))
            {
                // Grids with a base table and SDT grids go back to the first page with FirstPage,
                // which takes the place of Refresh.
                sb.AppendLine($"{GetReference("Grid")}.FirstPage()");
            }
            else
            {
                // Reached for WithBaseTable and SDTGrid when the pattern is not "GoToFirstPage",
                // and for any other grid type.
                sb.AppendLine($"{GetReference("Grid")}.Refresh()");
            }

            return sb.ToString();
        }

        // Builds the list of hideable grid columns for runtime column selection, in this order:
        // attributes, then variables, then SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            if (!AllowRuntimeColumnSelection)
                return null;

            var sb = new StringBuilder();

            // GetHideableColumns chooses which columns are included; columns it leaves out never
            // appear in the generated list.
            GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> variables, out IEnumerable<SDTVariableNode> sdtVariables);

            // GridColumns and GridColumn are resolved through the root web form node, not through
            // this grid, so their names come from the form.
            var webFormNode = FormDesigner.RootNode as WebFormNode;

            sb.AppendLine($"&{webFormNode.GetReference("GridColumns")} = new()");

            // The AttributeName prefix tells the kinds apart: attributes use the plain name,
            // variables are prefixed with "&", and SDT variables with "SDT:".
            foreach (AttributeNode attribute in attributes)
            {
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")} = new()");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.AttributeName = !\"{attribute.Name}\"");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ColumnTitle = !\"{attribute.Title}\"");
                // A C# bool interpolates as "True" or "False", so this text becomes the script's
                // initial visibility for the column.
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ShowAttribute = {attribute.Visible}");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumns")}.Add(&{webFormNode.GetReference("GridColumn")})");
            }

            foreach (VariableNode variable in variables)
            {
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")} = new()");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.AttributeName = !\"&{variable.Name}\"");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ColumnTitle = !\"{variable.Title}\"");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ShowAttribute = {variable.Visible}");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumns")}.Add(&{webFormNode.GetReference("GridColumn")})");
            }

            foreach (SDTVariableNode sdtVariable in sdtVariables)
            {
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")} = new()");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.AttributeName = !\"SDT:{sdtVariable.Name}\"");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ColumnTitle = !\"{sdtVariable.Title}\"");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumn")}.ShowAttribute = {sdtVariable.Visible}");
                sb.AppendLine($"&{webFormNode.GetReference("GridColumns")}.Add(&{webFormNode.GetReference("GridColumn")})");
            }

            // Returns the list-building code, which starts with a new GridColumns even when no
            // columns are hideable.
            return sb.ToString();
        }
    }
}
