/*
 * Opens the instance generator wizard for a pattern instance element and applies the chosen option
 * when the user confirms.
 */
using System;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.UI;

namespace GarmeLin.GarroTix.Editor
{
    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The caption depends on the element's name: only "workWith" gets the
                // change-work-with text, and any other name gets the entity manager text.
                if (((PatternInstanceElement)BaseElement).Name == "workWith")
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
            InstanceGeneratorWizardForm wizardForm = new InstanceGeneratorWizardForm((PatternInstanceElement)BaseElement);
            FormSizeAndPositionSettings windowSettings = new FormSizeAndPositionSettings("DesignSystemConfiguration");

            // Window size and position are restored before showing and saved after closing under
            // the "DesignSystemConfiguration" key, so they persist whether the user confirms or
            // cancels.
            windowSettings.Restore(wizardForm);
            DialogResult result = wizardForm.ShowDialog(UIServices.Environment.MainWindow);
            windowSettings.Save(wizardForm);

            // ApplyOption runs only on OK; any other result returns without applying anything.
            if (result == DialogResult.OK)
            {
                wizardForm.ApplyOption();
            }
        }
    }
}
