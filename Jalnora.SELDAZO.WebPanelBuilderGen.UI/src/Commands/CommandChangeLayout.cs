/*
 * Swaps the dynamic layout of a layout content node. Exec shows the attribute render dialog for
 * the form's generator and, on OK with a layout that has a dynamic layout object, hands that
 * reference to InstanceNodeCreationService. Nodes inside a grid do not offer this command.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System.Windows.Forms;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    public class CommandChangeLayout : IBaseDesignerNodeCommand
    {
        #region ICommand Members
        public string Image
        {
            get { return "WebDynamicLayout"; }
        }

        public string Text
        {
            get { return "Change Layout"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            WebFormGenerators_Enum generator = (node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;

            // Uses the generator of the form's root WebFormNode, so the layouts offered match that
            // form.
            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model, generator);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                KBObjectReference dynLayout = dialog.SelectedLayout?.DynamicLayoutObject;
                // OK with no layout, or with a layout that has no dynamic layout object, leaves
                // the node unchanged.
                if (dynLayout != null)
                {
                    // The node is cast to LayoutContentNode as it is passed to the service.
                    InstanceNodeCreationService.ChangeLayoutContentLaoyut(node as LayoutContentNode, dynLayout);
                }
            }
            dialog.Dispose();
        }

        /// <summary>
        /// A node with no parent also passes, since a null parent is not a BaseGridNode.
        /// </summary>
        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            // la cambia el padre se llama Layout en el grid
            return !(node.Parent is BaseGridNode);
        }
        #endregion
    }
}
