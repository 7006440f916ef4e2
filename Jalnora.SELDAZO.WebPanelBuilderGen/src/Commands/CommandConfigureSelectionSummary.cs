/*
 * Turns a grid node's selection summary on or off through a layout dialog, and keeps a
 * SelectionSummaryNode child in step with the chosen layout. Exec enables the summary only after
 * OK with a selected layout. If the grid has no row selection, the user must first confirm with
 * Yes. Exec then sets the grid's flag and responsive layout, and creates, updates or removes the
 * summary child. When no layout is selected, Exec clears the flag and removes the child. The
 * static GenerateSelectionSummary repeats only the child-node step, for callers that hold the
 * layout and grid as plain objects.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    using System.Drawing;
    using System.Windows.Forms;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Properties;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

    using LanviRa.Resources;

    internal class CommandConfigureSelectionSummary : IBaseDesignerNodeCommand
    {
        public Image Image => LanviRa.Resources.UI.Icons.SelectionSummary.ToBitmap();
        public string Text => Messages.ConfigureSelectionSummary;
        public string Category => "SummaryConfiguration";

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            BaseGridNode gridNode = node as BaseGridNode;
            SelectSelectionSummaryRenderDialog dialog;
            bool includeSummary;

            dialog = new SelectSelectionSummaryRenderDialog(node.FormDesignerPart.Model);
            // This branch needs both OK and a selected layout, and it is the only path that
            // switches the summary on.
            if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedLayout != null)
            {
                // A grid without row selection asks Yes/No first. Answering No returns before
                // anything on the grid is changed.
                if (gridNode.ShouldIncludeRowSelection())
                {
                    includeSummary = true;
                }
                else
                {
                    string msg = Messages.ConfigureSelectionSummary_GridDoesNotHaveSelection;
                    includeSummary = MessageBox.Show(msg, string.Empty, MessageBoxButtons.YesNo) == DialogResult.Yes;
                }

                if (!includeSummary)
                    return;

                gridNode.GenerateSelectionSummary = true;
                // The grid's responsive layout is replaced with a new reference built from the
                // dialog's Layout, cast to KBObject.
                gridNode.ResponsiveLayoutObject = new KBObjectReference((KBObject)dialog.SelectedLayout.Layout);

                if (dialog.SelectedLayout.SelectionSummaryContentLayout != null)
                {
                    // An existing summary child is reused. A new one is created and added only
                    // when none is found, so this path does not add a second child.
                    SelectionSummaryNode ssn = gridNode.GetChildByType<SelectionSummaryNode>();
                    if (ssn == null)
                    {
                        ssn = new SelectionSummaryNode(gridNode, gridNode.FormDesignerPart);
                        gridNode.AddNewChild(ssn);
                    }

                    ssn.DynamicLayout = (KBObjectReference)dialog.SelectedLayout.SelectionSummaryContentLayout;
                    ssn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
                    // The content layout and the render mode are both set before
                    // UpdateLayoutContent, so the update runs with both values in place.
                    ssn.UpdateLayoutContent();
                }
                else
                {
                    // The chosen layout has no summary content layout, so any existing summary
                    // child is dropped.
                    SelectionSummaryNode toRemove = gridNode.GetChildByType<SelectionSummaryNode>();
                    if (toRemove != null)
                    {
                        gridNode.RemoveChild(toRemove);
                    }
                }
            }
            else if (dialog.SelectedLayout == null)
            {
                gridNode.GenerateSelectionSummary = false;

                // Looks up the grid's current responsive layout in the cache by its entity key and
                // the grid's model.
                LayoutObject o = LayoutObjectCache.GetLayoutObject(gridNode.ResponsiveLayoutObject.EntityKey, gridNode.Model);
                // The property is reset only when that layout supports selection summary. A layout
                // that does not support it stays assigned.
                if (o.SupportsSelectionSummary)
                {
                    gridNode.Attributes.ResetProperty("ResponsiveLayoutObject");
                }

                SelectionSummaryNode toRemove = gridNode.GetChildByType<SelectionSummaryNode>();
                if (toRemove != null)
                {
                    gridNode.RemoveChild(toRemove);
                }
            }
        }

        /// <summary>
        /// Casts its arguments to BaseDesignerNode and LayoutObject, so other types cause an
        /// InvalidCastException. It leaves GenerateSelectionSummary and ResponsiveLayoutObject
        /// untouched.
        /// </summary>
        public static void GenerateSelectionSummary(object selectedLayout, object grid)
        {
            BaseDesignerNode gridNode = (BaseDesignerNode)grid;
            LayoutObject layout = (LayoutObject)selectedLayout;

            if (layout.SelectionSummaryContentLayout != null)
            {
                SelectionSummaryNode ssn = gridNode.GetChildByType<SelectionSummaryNode>();
                if (ssn == null)
                {
                    ssn = new SelectionSummaryNode(gridNode, gridNode.FormDesignerPart);
                    gridNode.AddNewChild(ssn);
                }

                ssn.DynamicLayout = (KBObjectReference)layout.SelectionSummaryContentLayout;
                ssn.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.DynamicLayout;
                ssn.UpdateLayoutContent();
            }
            else
            {
                SelectionSummaryNode toRemove = gridNode.GetChildByType<SelectionSummaryNode>();
                if (toRemove != null)
                {
                    gridNode.RemoveChild(toRemove);
                }
            }
        }

        /// <summary>
        /// The command is always shown and enabled.
        /// </summary>
        public void Query(BaseDesignerNode node, CommandData cmdData, ref CommandStatus status)
        {
            status.Visible(true);
            status.Enable(true);
        }
    }
}
