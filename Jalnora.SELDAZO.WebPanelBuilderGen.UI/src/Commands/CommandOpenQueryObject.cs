/*
 * Opens the query object referenced by a query object node in its editor. It resolves the
 * reference against the node's model and does nothing when the node, reference or object is
 * missing.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.GXplorer.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandOpenQueryObject : IBaseDesignerNodeCommand
    {
        public string Image
        {
            get { return "QueryViewer"; }
        }

        public string Text
        {
            get { return Messages.CmdOpenQueryObject; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Null for any other node type, in which case nothing happens.
            QueryObjectNode queryNode = node as QueryObjectNode;
            if (queryNode != null)
            {
                // Null when the node has no reference, or when the resolved object is not a
                // QueryObject; both cases skip opening.
                QueryObject queryObject = queryNode.QueryObject?.GetKBObject(node.Model) as QueryObject;
                if (queryObject != null)
                {
                    OpenDocumentOptions options = new OpenDocumentOptions();
                    UIServices.DocumentManager.OpenDocument(queryObject, options);
                }
            }
        
        }

        /// <summary>
        /// Offered on every node; Exec does the type check.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
    }
}
