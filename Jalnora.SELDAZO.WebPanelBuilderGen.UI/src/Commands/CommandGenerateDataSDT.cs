/*
 * Generates an SDT for multiple selection from a MultipleSelectionNode through
 * InstanceNodeCreationService. The command is offered only when the node has a child grid.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandGenerateDataSDT : IBaseDesignerNodeCommand
    {
        #region ICommand Members
        public string Image
        {
            get { return "SDT"; }
        }

        public string Text
        {
            get { return "Generate MultiSelection SDT"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // The node is cast to MultipleSelectionNode and passed to the service.
            InstanceNodeCreationService.GenerateSDTForMultipleSelection(node as MultipleSelectionNode);
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            // The result is null when no child of type BaseGridNode exists, and the command is
            // then hidden.
            return node.GetChildByType<BaseGridNode>() != null;
        }
        #endregion
    }
}
