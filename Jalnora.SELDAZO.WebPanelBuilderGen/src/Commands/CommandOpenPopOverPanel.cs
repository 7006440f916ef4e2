/*
 * Opens the web component behind a pop-over designer node as a document in the IDE. Query offers
 * the command only for a PopOverNode with a web component, and Exec repeats that check before
 * opening.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Drawing;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public class CommandOpenPopOverPanel : IBaseDesignerNodeCommand
    {
        public Image Image => LanviRa.Resources.UI.Icons.WebComponentObject.ToBitmap();
        public string Text => Messages.CommandOpenPopOverPanel;
        public string Category => string.Empty;

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // The as-cast gives null for any other node type, so Exec does nothing rather than
            // failing if it is called without a prior Query.
            var p = node as PopOverNode;
            if (p != null && p.WebComponent != null)
            {
                UIServices.DocumentManager.OpenDocument(p.WebComponent.GetKBObject(node.FormDesignerPart.Model), new OpenDocumentOptions());
            }
        }

        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            if ((node is PopOverNode) && ((node as PopOverNode).WebComponent != null))
            {
                // Enabled and visible are set together, so on other nodes the command is hidden
                // rather than greyed out.
                status.Enable(true);
                status.Visible(true);
            }
            else
            {
                status.Enable(false);
                status.Visible(false);
            }
        }
    }
}
