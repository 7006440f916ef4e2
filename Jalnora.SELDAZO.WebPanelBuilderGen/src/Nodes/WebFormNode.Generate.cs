/*
 * Walks the form's designer tree to find its action nodes and lists the fixed set of add commands
 * offered for the form.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Imports

    using System.Collections.Generic;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    #endregion

    public partial class WebFormNode
    {
        /// <summary>
        /// Lazy depth-first walk: nodes are produced only as the caller enumerates, and the form
        /// itself is checked too.
        /// </summary>
        private IEnumerable<ActionNode> GetActionNodes()
        {
            Stack<BaseDesignerNode> pendingNodes = new Stack<BaseDesignerNode>();
            pendingNodes.Push(this);
            while (pendingNodes.Count > 0)
            {
                BaseDesignerNode node = pendingNodes.Pop();
                if (node is ActionNode)
                {
                    yield return (ActionNode)node;
                }

                // A null child list is treated as a leaf rather than an error.
                if (node.Children != null)
                {
                    foreach (BaseDesignerNode child in node.Children)
                    {
                        // Children are pushed in order, so the last child pops first; children A,
                        // B, C are visited C, B, A.
                        pendingNodes.Push(child);
                    }
                }
            }
        }

        /// <summary>
        /// Each enumeration creates new command instances, yielded in this order.
        /// </summary>
        private IEnumerable<IBaseDesignerNodeCommand> GetAddCommands()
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
