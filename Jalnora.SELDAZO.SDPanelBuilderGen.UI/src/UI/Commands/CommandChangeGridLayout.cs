/*
 * Changes the render mode and layout of an existing grid node. Exec shows the grid render dialog
 * and, on OK only, hands the node, the chosen render mode and the chosen layout reference to
 * GridActionsService.ChangeGridLayout.
 */
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Core.UI.Dialogs;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    class CommandChangeGridLayout : IBaseDesignerNodeCommand
    {
        /// <summary>
        /// No icon and an empty category.
        /// </summary>
        public string Image { get { return null; } }

        public string Text { get { return "Change Grid Layout"; } }

        public string Category { get { return string.Empty; } }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // The as-cast yields null for a node that is not a BaseGridNode, and that null is
            // passed on to ChangeGridLayout.
            BaseGridNode gridNode = node as BaseGridNode;
            SelectGridRenderDialog renderDialog = new SelectGridRenderDialog(node.FormDesignerPart.Model);
            renderDialog.ShowDialog();
            if (renderDialog.DialogResult == DialogResult.OK)
            {
                GridRenderEnum renderMode = renderDialog.GridRender;
                // When no layout was selected the null-conditional gives a null reference instead
                // of throwing.
                KBObjectReference vLayout = renderDialog.SelectedLayout?.DynamicLayoutObject;
                GridActionsService.ChangeGridLayout(gridNode, renderMode, vLayout);
            }
            // Disposed whatever the dialog result, so the dialog is not reused.
            renderDialog.Dispose();
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }

    }
}
