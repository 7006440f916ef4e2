/*
 * Adds a simple order for an attribute to the grid that holds it, run from the attribute's node in
 * the designer. IsAvailableForNode offers it only inside a BaseGridNode when the attribute does
 * not order from its column title; Exec passes the grid and the attribute reference to
 * GridActionsService.
 */
using System;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	/// <summary>
	/// Command that adds an order to an attribute
	/// </summary>
	public class AddOrderFromAttributeCommand : IBaseDesignerNodeCommand
	{
        #region IBaseDesignerNode Members

        public string Image => "Orders";

        public string Text => Messages.CmdAddOrderForAttribute;

        public string Category => null;

        public void Exec(BaseDesignerNode node, CommandData cmdData)
		{
            // Expects an attribute node, since its Attribute reference is the thing being ordered.
            AttributeNode childAttributeNode = node as AttributeNode;

            KBObjectReference attribute = childAttributeNode.Attribute;

			// The order is attached to the BaseGridNode that GetParent finds, not to the attribute
			// node itself.
			GridActionsService.AddSimpleOrderForAttribute(node.GetParent<BaseGridNode>(), attribute);
		}

		public bool IsAvailableForNode (BaseDesignerNode node)
		{
			AttributeNode childAttributeNode = node as AttributeNode;
			return node.IsInsideParentType<BaseGridNode>() && !(childAttributeNode.ShouldGenerateOrderOnColumnTitle());
		}

        #endregion
    }
}
