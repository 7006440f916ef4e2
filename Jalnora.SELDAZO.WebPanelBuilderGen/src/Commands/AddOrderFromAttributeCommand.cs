/*
 * Adds a simple order on an attribute to the orders collection of the enclosing grid, creating
 * that collection when the grid has none. Exec follows the same find-grid, ensure-container,
 * build-child, attach sequence as the filter commands, and Query shows the command inside any
 * grid.
 */
using System;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
  public class AddOrderFromAttributeCommand : IBaseDesignerNodeCommand
  {
    public Image Image
    {
      get
      {
        return LanviRa.Resources.UI.Icons.Orders.ToBitmap();
      }
    }

    public string Text { get { return Messages.CmdAddOrderForAttribute; } }

    public string Category { get { return null; } }

    public void Exec(BaseDesignerNode node, CommandData cmdData)
    {
      BaseGridNode grid = node.GetParent<BaseGridNode>();

      OrdersNode orders = grid.GetChildByType<OrdersNode>();

      if (orders == null)
      {
        orders = new OrdersNode(grid, node.FormDesignerPart);

        grid.AddNewChild(orders);
      }

      // The new order shares its collection's designer part, and its attribute is set before it is
      // attached.
      SimpleOrderNode order = new SimpleOrderNode(orders, orders.FormDesignerPart);

      order.Attribute = (node as AttributeNode).Attribute;

      orders.AddNewChild(order);
    }

    public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
    {
      bool insideGrid = node.IsInsideParentType<BaseGridNode>();

      status.Visible(insideGrid);

      // Enabled only when OrderExistsForAttribute returns true; the cast assumes the node is an
      // AttributeNode.
      status.Enable(insideGrid && (node as AttributeNode).OrderExistsForAttribute());
    }
  }
}
