/*
 * Opens the instance generator wizard for the current pattern element as a modal dialog over the
 * main window, restoring and saving its size and position under a fixed settings key, and applies
 * the chosen option only on OK.
 */
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Editor;
using GarmeLin.GarroTix.Resources;
using LanviRa.Utils.UI;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public override Image Image => Icons.Orders.ToBitmap();
        public override string Text
        {
            get
            {
                // Only the exact name "workWith" gets the work-with label; every other element
                // name falls through to the entity manager label.
                if (this.BaseElement.Name == "workWith")
                {
                    return Messages.CmdChangeWorkWith;
                }
                else
                {
                    return Messages.CmdChangeEntityManager;
                }
            }
        }

        public override void Exec(CommandData cmdData)
        {
            var form = new InstanceGeneratorWizardForm(this.BaseElement);
            var wizardSettings = new FormSizeAndPositionSettings("DesignSystemConfiguration");
            wizardSettings.Restore(form);
            var result = form.ShowDialog(UIServices.Environment.MainWindow);
            // Saving comes before the result check, so the size and position are kept even when
            // the wizard is cancelled.
            wizardSettings.Save(form);
            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            form.ApplyOption();
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
        }
    }
}
