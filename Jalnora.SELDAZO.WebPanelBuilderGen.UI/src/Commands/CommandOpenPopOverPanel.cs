/*
 * Opens in an editor the web component behind a pop-over node, resolved against the form
 * designer's model. Other nodes, and pop-overs without a component, open nothing.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandOpenPopOverPanel : IBaseDesignerNodeCommand
    {
        #region ICommand Members

        public string Image
        {
            get { return "WebComponentObject"; }
        }

        public string Text
        {
            get { return Messages.CommandOpenPopOverPanel; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Nodes that are not pop-over nodes are ignored.
            if (node is PopOverNode)
            {
                PopOverNode popOverNode = node as PopOverNode;
                // A pop-over with no component reference opens nothing.
                if (popOverNode.WebComponent != null)
                {
                    OpenDocumentOptions options = new OpenDocumentOptions();
                    UIServices.DocumentManager.OpenDocument(popOverNode.WebComponent.GetKBObject(node.FormDesignerPart.Model), options);
                }
            }
        }

        /// <summary>
        /// Offered on every node, while Exec itself ignores nodes that are not pop-overs.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }


        #endregion
    }
}
