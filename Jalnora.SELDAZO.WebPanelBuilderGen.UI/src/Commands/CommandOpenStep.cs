/*
 * Opens the web component of a wizard step node, resolved against the form designer's model. Other
 * node types, and steps without a component, open nothing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandOpenStep : IBaseDesignerNodeCommand
    {
        #region ICommand

        public string Image
        {
            get { return "Step"; }
        }

        public string Text
        {
            get { return Messages.CommandOpenStepText; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Nodes that are not wizard step nodes are ignored.
            if (node is WizardStepNode)
            {
                WizardStepNode stepNode = node as WizardStepNode;
                // A step with no component reference opens nothing.
                if (stepNode.WebComponent != null)
                {
                    OpenDocumentOptions options = new OpenDocumentOptions();
                    UIServices.DocumentManager.OpenDocument(stepNode.WebComponent.GetKBObject(node.FormDesignerPart.Model), options);
                }
            }
        }

        /// <summary>
        /// Offered on every node, while Exec itself ignores nodes that are not steps.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
        #endregion
    }
}
