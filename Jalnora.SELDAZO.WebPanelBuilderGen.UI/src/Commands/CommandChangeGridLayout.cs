/*
 * Lets the user replace the render layout of a grid node and applies the choice through
 * GridActionsService.ChangeGridLayout. Exec reads the web form generator from the form's root
 * WebFormNode. It offers the standard grid option only for grid types that have data to render,
 * then passes the selected dynamic layout and render kind to the service.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System.Windows.Forms;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    internal class CommandChangeGridLayout : IBaseDesignerNodeCommand
    {
        #region ICommand Implementation

        public string Image
        {
            get { return null; }
        }

        public string Text
        {
            get { return "Change Grid Layout"; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Exec expects a BaseGridNode; the GridType reads below dereference this result
            // directly.
            BaseGridNode gridNode = node as BaseGridNode;
            WebFormGenerators_Enum generator = (node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;

            // Example: a DataProviderGrid or SDTGrid gives true. A WithBaseTable grid with no base
            // transaction gives false, which hides the plain grid choice while free-style and
            // dynamic layouts stay offered.
            bool showUseStandardAttributes = gridNode.GridType == BaseGridNode.GridType_Enum.DataProviderGrid ||
                                    gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid || 
                                    ((gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || gridNode.GridType == BaseGridNode.GridType_Enum.Undefined) && gridNode.BaseTrn != null);

            SelectGridRenderDialog dialog = new SelectGridRenderDialog(node.FormDesignerPart.Model, generator, showFreeStyleGrid: true,
                                                                         showDynamicLayouts: true, showGrid: showUseStandardAttributes);
            dialog.ShowDialog();
            if (dialog.DialogResult == DialogResult.OK)
            {
                // The selected layout may be null, for example when a non-dynamic render is
                // chosen; dynLayout is then null and is still passed on with the render kind.
                KBObjectReference dynLayout = dialog.SelectedLayout?.DynamicLayoutObject;
                GridRenderEnum gridRenderEnum = dialog.GridRenderEnum;

                GridActionsService.ChangeGridLayout(gridNode, dynLayout, gridRenderEnum);
            }
            // Runs after both OK and cancel.
            dialog.Dispose();
           
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
        #endregion
    }
}
