/*
 * Opens the web component behind a wizard step node as a document in the IDE. Query enables the
 * command only for a WizardStepNode with a web component. Exec repeats the same check, so a call
 * on any other node does nothing.
 */
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    public class CommandOpenStep : IBaseDesignerNodeCommand
    {
        public Image Image => LanviRa.Resources.UI.Icons.Step_Wizard.ToBitmap();
        public string Text => Messages.CommandOpenStepText;
        public string Category => string.Empty;

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            var step = node as WizardStepNode;
            if (step != null && step.WebComponent != null)
            {
                UIServices.DocumentManager.OpenDocument(step.WebComponent.GetKBObject(node.FormDesignerPart.Model), new OpenDocumentOptions());
            }
        }

        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            // Unlike the pop-over command, only enablement is set here. Visibility is left as the
            // incoming status had it, so the command can still appear, disabled, on other nodes.
            bool bEnabled = (node is WizardStepNode) && ((node as WizardStepNode).WebComponent != null);
            if (bEnabled == true)
            {
                status.Enable(true);
            }
            else
            {
                status.Enable(false);
            }
        }
    }
}
