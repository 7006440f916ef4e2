/*
 * Opens in an editor the dynamic layout object referenced by a layout content node or a selection
 * summary node. Exec resolves the reference against the form designer's model. Any other node
 * type, or a node without a layout reference, opens nothing.
 */
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandOpenLayout : IBaseDesignerNodeCommand
    {
        #region ICommand Members

        public string Image
        {
            get { return "WebDynamicLayout"; }
        }

        public string Text
        {
            get { return "Open Dynamic Layout"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Stays null for node types other than the two checked below.
            Artech.Architecture.Common.Objects.KBObjectReference layoutObject = null;
            if (node is LayoutContentNode)
            {
                layoutObject = (node as LayoutContentNode).DynamicLayout;
            }
            else if (node is SelectionSummaryNode)
            {
                layoutObject = (node as SelectionSummaryNode).DynamicLayout;
            }
            
            // A null reference here, from either the node type or an unset layout, skips opening.
            if (layoutObject != null)
            {
                OpenDocumentOptions options = new OpenDocumentOptions();
                // The reference is resolved in the form designer's model before it is opened with
                // default options.
                UIServices.DocumentManager.OpenDocument(layoutObject.GetKBObject(node.FormDesignerPart.Model), options);
            }
        }

        /// <summary>
        /// Offered on every node; Exec itself ignores nodes that have no layout.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
        #endregion
    }
}
