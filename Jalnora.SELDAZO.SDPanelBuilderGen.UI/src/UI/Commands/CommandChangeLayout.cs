/*
 * Changes the dynamic layout of a layout-content node. Exec shows the attributes render dialog,
 * takes its layout reference only on OK, and calls
 * InstanceNodeCreationService.ChangeLayoutContentLayout only when that reference is non-null.
 */
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Windows.Forms;
using Artech.Core.UI.Dialogs;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    public class CommandChangeLayout : IBaseDesignerNodeCommand
    {
        public string Image { get { return "SDDynamicLayout"; } }

        public string Text { get { return "Change Layout"; } }

        public string Category { get { return "LayoutHandling"; } }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Stays null on cancel and when the dialog returns no layout, and both cases skip the
            // change.
            KBObjectReference layout = null;
            SelectAttributesRenderDialog selectRenderDialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model);
             selectRenderDialog.ShowDialog();
             if (selectRenderDialog.DialogResult == DialogResult.OK)
             {
                 // The null-conditional covers an OK result with no selected layout.
                 layout = selectRenderDialog.SelectedLayout?.DynamicLayoutObject;
             }

            if (layout != null)
            {
                // The direct cast throws InvalidCastException if the node is not a
                // LayoutContentNode.
                InstanceNodeCreationService.ChangeLayoutContentLayout((LayoutContentNode)node, layout);
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
    }

}
