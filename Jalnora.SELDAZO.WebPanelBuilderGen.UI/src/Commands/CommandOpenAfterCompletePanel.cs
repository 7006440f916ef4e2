/*
 * Opens the web panel set as a wizard's after-complete panel, resolving the stored reference
 * against the node's model. The command is shown only when such a panel is set.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    
    internal class CommandOpenAfterCompletePanel : IBaseDesignerNodeCommand
    {
        public string Image
        {
            get { return "WebPanel"; }
        }

        public string Text
        {
            get { return Messages.OpenAfterCompletePanel; }
        }

        public string Category
        {
            get { return null; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // A node that is not a wizard main node, or a wizard with no panel, makes this test
            // false and nothing opens.
            if ((node as WizardMainNode)?.AfterCompletePanel != null)
            {
                // The reference is turned into the knowledge base object of the node's model
                // before opening.
                var web = (node as WizardMainNode)?.AfterCompletePanel.GetKBObject(node.Model);

                OpenDocumentOptions options = new OpenDocumentOptions();
                UIServices.DocumentManager.OpenDocument(web, options);
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            // The cast assumes a wizard main node; the command is hidden while no panel is set.
            return (node as WizardMainNode).AfterCompletePanel != null;
        }
    }
}
