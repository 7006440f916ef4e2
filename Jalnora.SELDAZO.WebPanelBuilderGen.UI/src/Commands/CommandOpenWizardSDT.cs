/*
 * Opens the SDT assigned to a wizard main node, resolved against the node's model. The command is
 * shown only when the wizard has an SDT.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    internal class CommandOpenWizardSDT : IBaseDesignerNodeCommand
    {
        public string Image
        {
            get { return "SDT"; }
        }

        public string Text
        {
            get { return Messages.OpenWizardSDT; }
        }

        public string Category
        {
            get { return null; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // False for nodes that are not wizard main nodes and for wizards with no SDT, so
            // nothing opens.
            if ((node as WizardMainNode)?.SDT != null)
            {
                // The SDT reference is turned into the knowledge base object of the node's model.
                var web = (node as WizardMainNode)?.SDT.GetKBObject(node.Model);

                OpenDocumentOptions options = new OpenDocumentOptions();
                UIServices.DocumentManager.OpenDocument(web, options);
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            // The cast assumes a wizard main node; the command is hidden while no SDT is set.
            return (node as WizardMainNode).SDT != null;
        }
    }
}
