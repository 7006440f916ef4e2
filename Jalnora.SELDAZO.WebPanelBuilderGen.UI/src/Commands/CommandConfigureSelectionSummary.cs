/*
 * Turns the selection summary of a grid node on or off. Exec shows a render dialog. OK with a
 * layout enables the summary using the layout's web panel and content layout, after a yes/no
 * prompt when the grid does not include row selection. The command is offered only for grids that
 * report support for a selection summary.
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
using LanviRa.Resources;
using System.Windows.Forms;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
    class CommandConfigureSelectionSummary : IBaseDesignerNodeCommand
    {
        public string Image
        {
            get { return "SelectionSummary"; }
        }

        public string Text
        {
            get { return Messages.ConfigureSelectionSummary; }
        }

        public string Category
        {
            get { return "SummaryConfiguration"; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Exec expects a BaseGridNode; the calls below dereference this result directly.
            BaseGridNode gridNode = node as BaseGridNode;
            
            SelectSelectionSummaryRenderDialog dialog = new SelectSelectionSummaryRenderDialog(node.FormDesignerPart.Model);
            if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedLayout != null)
            {
                bool confirm = true;
                if (!gridNode.ShouldIncludeRowSelection())
                {
                    // Answering No leaves the grid unchanged.
                    confirm = MessageBox.Show(Messages.ConfigureSelectionSummary_GridDoesNotHaveSelection, string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes;
                }

                if (confirm)
                {
                    WebPanel webPanel = dialog.SelectedLayout.Layout;
                    KBObjectReference selectionSummaryContentLayout = dialog.SelectedLayout.SelectionSummaryContentLayout;
                    GridActionsService.EnableGridSelectionSummary(gridNode, webPanel, selectionSummaryContentLayout);
                }
            }
            else if (dialog.SelectedLayout == null)
            {
                GridActionsService.DisableGridSelectionSummary(gridNode);
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            // The cast assumes a grid node; the grid itself decides whether a summary is
            // supported.
            return (node as BaseGridNode).SupportsSelectionSummary();
        }
    }
}
