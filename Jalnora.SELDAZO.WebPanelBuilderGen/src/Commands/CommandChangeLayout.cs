/*
 * Lets the user pick a dynamic layout for a layout content node in the designer. Exec reads the
 * form generator from the root WebFormNode and opens a layout dialog with it. When the dialog ends
 * with OK and yields a layout reference, Exec stores that reference on the node and notifies the
 * node. Query enables the command without checking anything.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    using System.Drawing;
    using System.Windows.Forms;

    using Artech.Architecture.Common.Objects;

    using Artech.Common.Framework.Commands;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

    using LanviRa.Resources;

    public class CommandChangeLayout : IBaseDesignerNodeCommand
    {
        public Image Image => LanviRa.Resources.UI.Icons.WebDynamicLayout.ToBitmap();
        public string Text => "Change Layout";
        public string Category => string.Empty;

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // The generator comes from the designer's root element, read as a WebFormNode, and is
            // passed to the dialog together with the model.
            WebFormGenerators_Enum generator = ((node.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator;
            SelectAttributesRenderDialog dialog = new SelectAttributesRenderDialog(node.FormDesignerPart.Model, generator);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                // The node changes only when the chosen layout has a DynamicLayoutObject. A null
                // reference leaves the node as it was.
                KBObjectReference layout = (KBObjectReference)dialog.SelectedLayout.DynamicLayoutObject;
                if (layout != null)
                {
                    LayoutContentNode dynamicContent = node as LayoutContentNode;
                    dynamicContent.DynamicLayout = layout;
                    // The notification comes after the assignment, so it runs with the new layout
                    // already set.
                    dynamicContent.OnDynamicLayoutChanged();
                }
            }

            dialog.Dispose();
        }

        /// <summary>
        /// The command is enabled for every node, whatever the node or command data.
        /// </summary>
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Enable(true);
        }
    }
}
