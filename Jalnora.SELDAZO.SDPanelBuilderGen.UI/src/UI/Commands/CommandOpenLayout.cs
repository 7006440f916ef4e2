/*
 * Opens the knowledge base object behind a layout-content node's dynamic layout in the editor,
 * resolving the layout reference against the node's model.
 */
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    public class CommandOpenLayout : IBaseDesignerNodeCommand
    {
        public string Image { get { return "SDDynamicLayout"; } }

        public string Text { get { return "Open Dynamic Layout"; } }

        public string Category { get { return "LayoutHandling"; } }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // The as-cast gives null for other node types, and the next line dereferences it
            // without a check.
            LayoutContentNode layoutContentNode = node as LayoutContentNode;
            // Resolves the stored layout reference to a KBObject in the form's model.
            var kbObject = layoutContentNode.DynamicLayout.GetKBObject((node.FormDesignerPart.Model));
            UIServices.DocumentManager.OpenDocument(kbObject, new OpenDocumentOptions());
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
    }

}
