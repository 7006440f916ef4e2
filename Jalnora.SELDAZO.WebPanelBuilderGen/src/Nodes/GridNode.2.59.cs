/*
 * Builds the generated-language code fragments for a grid control in a web panel designer. The
 * class attributes declare the methods, controls and variables the generator creates for each
 * grid, from name templates containing {InternalName}. At grid start it wires an order-by user
 * control and builds a list linking orderable columns to their ascending and descending entries in
 * the Orders child. The OrderByUCClick implementer stores the chosen order and refreshes or pages
 * the grid by grid type. The LoadAvailableColumns implementer lists the hideable columns for
 * runtime column selection.
 */
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Language.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesignerCommon.Designers.FollowSelection.Apps.Web;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Jalnora.Udm.Framework.References;
using System.Collections.Generic;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The "OrderByUC" control, the "OrderByUCClick" event and the "GridOrder", "GridOrders" and
    // "SelectedOrderBy" variables declared here are the names the order-by code below looks up
    // through GetControlName and GetVariableName.
    [NodeDefinition("Grid", false,
        "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Controls_Generate, MethodVisibilityType_Enum.None,
        @"'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Controls_Generate, MethodVisibilityType_Enum.Public,
        @"'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Column, ControlVisibilityType_Enum.None,
        @"SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Events, MethodVisibilityType_Enum.None,
        @"OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Events, MethodVisibilityType_Enum.None,
        @"'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.None, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.None, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Events, MethodVisibilityType_Enum.None, @"{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Column, ControlVisibilityType_Enum.None, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.None, "GridOrders_{InternalName}", true)]
    public class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // Extends the base start-event code; the order-by part is written only when
        // ShouldGenerateOrderByUserControl holds, and always after the base code.
        internal override void AppendGridStartEventCode(StringBuilder sb)
        {
            base.AppendGridStartEventCode(sb);
            if (ShouldGenerateOrderByUserControl())
            {
                base.AppendOrderByUCRefreshPossible(sb);
                sb.AppendLine($"{GetControlName("OrderByUC")}.GridControlName = {GetControlName("Grid")}.InternalName");

                // GridOrders is recreated on every start event, so entries from a previous run are
                // not carried over.
                sb.AppendLine($"&{GetVariableName("GridOrders")} = new()");
                // Counts only columns that have at least one matching order, so GridColumnIndex is
                // a 1-based position among orderable columns, not among all columns.
                int i = 0;
                foreach (var node in GetChildByType<GridColumnsNode>().Children)
                {
                    // -1 is the same value FindIndex returns when nothing matches, so a child that
                    // is neither an attribute nor an orderable variable ends with both at -1 and
                    // is skipped.
                    int ascOrder = -1;
                    int descOrder = -1;
                    if (node is AttributeNode)
                    {
                        var gridCol = node as AttributeNode;
                        // Attribute columns are matched against an OrderBy text with an "&" before
                        // the name, while variable columns below use SpecifiedName as it stands;
                        // the match must be exact, including the trailing " ASC" or " DESC".
                        ascOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((x) => { return x.OrderBy == $"&{gridCol.Name} ASC"; });
                        descOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((x) => { return x.OrderBy == $"&{gridCol.Name} DESC"; });
                    }
                    else if (node is VariableNode)
                    {
                        var gridVar = node as VariableNode;
                        if (gridVar.IsOrderable)
                        {
                            ascOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((x) => { return x.OrderBy == $"{gridVar.SpecifiedName} ASC"; });
                            descOrder = GetChildByType<OrdersNode>().GecyviLorptions().FindIndex((x) => { return x.OrderBy == $"{gridVar.SpecifiedName} DESC"; });
                        }
                    }

                    // Example: the columns are A with no order and B whose ASC option is at index
                    // 0 and DESC at index 1. A is skipped, and B is written with AscendingOrder 0,
                    // DescendingOrder 1 and GridColumnIndex 1.
                    if (ascOrder != -1 || descOrder != -1)
                    {
                        i++;
                        sb.AppendLine($"&{GetVariableName("GridOrder")} = new()");
                        sb.AppendLine($"&{GetVariableName("GridOrder")}.AscendingOrder = {ascOrder}");
                        sb.AppendLine($"&{GetVariableName("GridOrder")}.DescendingOrder = {descOrder}");
                        sb.AppendLine($"&{GetVariableName("GridOrder")}.GridColumnIndex = {i}");
                        sb.AppendLine($"&{GetVariableName("GridOrders")}.Add(&{GetVariableName("GridOrder")})");
                    }
                }
            }

        }

        // Bound to the "OrderByUCClick" definition above, the handler for the order-by control's
        // OrderByChanged event.
        [BaseDesignerNodeMethodImplementer("OrderByUCClick")]
        public string GenerateHeaderOrderByUCClickHandlerEvent()
        {
            if (ShouldGenerateOrderByUserControl())
            {
                var sb = new StringBuilder();

                // The user control's selection becomes the grid's active order; it is also copied
                // to the grid-settings variable only when grid settings exist and the order-by UI
                // is generated.
                sb.AppendLine($"&{GetVariableName("OrderedBy")} = &{GetVariableName("SelectedOrderBy")}");
                if (HasGridSettings && ShouldGenerateOrderByUI())
                {
                    sb.AppendLine($"&{GetVariableName("GridSettingsOrderedBy")} = &{GetVariableName("OrderedBy")}");
                }

                GridType_Enum gridType = this.GridType;
                // The direct cast assumes the owning part is a FormDesignerPart; any other part
                // type makes the cast throw.
                WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

                // An unset grid type (the enum default) is handled like a grid without a base
                // table. In this branch, going to the first page means resetting CurrentPage to 1
                // before the Refresh call.
                if (gridType == default(GridType_Enum) ||
                    gridType == GridType_Enum.WithoutBaseTable ||
                    gridType == GridType_Enum.DataProviderGrid)
                {
                    if (settings.OrderChangeBehavior == "GoToFirstPage")
                    {
                        sb.AppendLine($"&{GetVariableName("CurrentPage")} = 1");
                    }
                    sb.AppendLine($"{GetControlName("Grid")}.Refresh()");
                }
                else if ((gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.SDTGrid) &&
                    settings.OrderChangeBehavior == "GoToFirstPage")
                {
                    sb.AppendLine($"{GetControlName("Grid")}.FirstPage()");
                }
                else
                {
                    sb.AppendLine($"{GetControlName("Grid")}.Refresh()");
                }

                return sb.ToString();
            }
            // Without the order-by user control, null is returned rather than an empty string.
            return null;
        }

        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            // Code is produced only when columns can be chosen at runtime; otherwise null is
            // returned.
            if (AllowRuntimeColumnSelection)
            {
                var sb = new StringBuilder();
                IEnumerable<AttributeNode> availableCol;
                IEnumerable<VariableNode> availableVars;
                IEnumerable<SDTVariableNode> availableSDTVars;
                // Splits the hideable columns into attributes, plain variables and SDT variables;
                // the entries are written in that order.
                GetHideableColumns(out availableCol, out availableVars, out availableSDTVars);

                // The collection variables are named through the root web form node, not this
                // grid, so the GridColumns and GridColumn names are the form's.
                WebFormNode webFormNode = Part.RootNode as WebFormNode;

                sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")} = new()");

                foreach (AttributeNode attr in availableCol)
                {
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
                    // Attribute entries use the bare name. Variable entries below get an "&"
                    // prefix and SDT variable entries an "SDT:" prefix, which keeps the three
                    // kinds apart in the generated list.
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"{attr.Name}\"");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{attr.Title}\"");
                    // Visible is interpolated by C# string formatting, so a boolean is written as
                    // True or False.
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {attr.Visible}");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
                }
                foreach (VariableNode var in availableVars)
                {
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"&{var.Name}\"");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{var.Title}\"");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {var.Visible}");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
                }
                foreach (SDTVariableNode var in availableSDTVars)
                {
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
                    // For example, an SDT variable named Items yields the AttributeName text
                    // "SDT:Items".
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{var.Name}\"");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = !\"{var.Title}\"");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {var.Visible}");
                    sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
                }

                return sb.ToString();
            }

            return null;
        }
    }
}
