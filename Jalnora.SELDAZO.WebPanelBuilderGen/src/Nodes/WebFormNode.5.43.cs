/*
 * Collects the form's action nodes by walking its node tree, and lists the add-grid,
 * add-attributes, add-SDT and multiple-selection commands it offers.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
        public IEnumerable<ActionNode> Events
		{
			get
			{
                // Depth-first walk with an explicit stack, yielded lazily; the form itself is
                // tested first, and siblings come out in reverse order because they are pushed in
                // order.
                Stack<BaseDesignerNode> pendingNodes = new Stack<BaseDesignerNode>();
                pendingNodes.Push(this);
                while (pendingNodes.Count > 0)
                {
                    BaseDesignerNode subNode = pendingNodes.Pop();
                    if (subNode is ActionNode)
                        yield return (ActionNode) subNode;
                    // A null Children collection marks a leaf.
                    if (subNode.Children != null)
                    {
                        foreach (BaseDesignerNode childNode in subNode.Children)
                            pendingNodes.Push(childNode);
                    }
                }
			}
		}

        /// <summary>
        /// The yield order sets the order callers get; each enumeration builds new command objects.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }
    }
}
