/*
 * Adds a step to a wizard and opens the new step's web panel. Exec works on the wizard main node
 * or on a node whose parent is that wizard. If the wizard has no SDT yet, the user must choose one
 * first. Two more dialogs follow: one names the web panel to create in the current module, and one
 * picks SDT items and whether the step is editable. WizardActionsService.CreateWizardStep then
 * builds the step.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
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
    public class CommandCreateWizardStep : IBaseDesignerNodeCommand
    {
        #region ICommand

        public string Image
        {
            get { return "Step"; }
        }

        public string Text
        {
            get { return Messages.CommandCreateWizardStepText; }
        }

        public string Category
        {
            get { return string.Empty; }
        }

        public void Exec(BaseDesignerNode node, CommandData cmdData)
        {
            // Resolves the wizard from the node itself or from its direct parent.
            WizardMainNode wizardNode = node is WizardMainNode ? (node as WizardMainNode) : 
                                                                 (node.Parent as WizardMainNode);

            // The item dialog below reads the wizard SDT, so one must exist before a step can be
            // created.
            if (WizardActionsService.GetWizardSDT(wizardNode) == null)
            {
                SetWizardSDTDialog w = new SetWizardSDTDialog();
                if (w.ShowDialog() == DialogResult.OK)
                {
                    var sdt = w.SelectedSDT;
                    WizardActionsService.SetWizardSDT(wizardNode, sdt);
                }
                else
                {
                    // Cancelling the SDT choice ends the command before any step is created.
                    return;
                }
                w.Dispose();
            }

            var dialog = new CreateWizardStepSelectObjectName(node.FormDesignerPart.Model, node.FormDesignerPart.KBObject.Module);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Reads the SDT again so that one set just above is used.
                SelectSDTItemsForWizardStep f = new SelectSDTItemsForWizardStep(node.FormDesignerPart.Model, WizardActionsService.GetWizardSDT(wizardNode));
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Only the name of the proposed web panel is used; the service creates the
                    // panel itself.
                    Artech.Genexus.Common.Objects.WebPanel createdNode = WizardActionsService.CreateWizardStep(wizardNode, dialog.WebPanelToCreate.Name, f.SelectedItems, f.IsEditableStep);
                    
                    // ActivateWindow brings the new step's editor to the front.
                    OpenDocumentOptions ops = new OpenDocumentOptions() { ActivateWindow = true };
                    UIServices.DocumentManager.OpenDocument(createdNode, ops);
                    dialog.Dispose();
                    f.Dispose();
                }
            }
        }

        public bool IsAvailableForNode(BaseDesignerNode node)
        {
            return true;
        }
        #endregion
    }
}
