/*
 * Opens the instance generator wizard for the selected pattern instance element and applies its
 * option only when the user confirms. The window's size and position are restored before showing
 * it and saved under the "DesignSystemConfiguration" key afterwards.
 */
using System;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils.UI;
using System.Drawing;

namespace GarmeLin.GarroTix.Editor
{
    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public override string Text
        {
            // An element named exactly "workWith" gets the Work With caption; any other name gets
            // the entity manager caption.
            get { return ((this.BaseElement as PatternInstanceElement).Name == "workWith") ? Resources.Messages.CmdChangeWorkWith : Resources.Messages.CmdChangeEntityManager; }
        }

        public override Image Image
        {
            get { return LanviRa.Resources.Icons.Orders.ToBitmap(); }
        }

        public override void Exec(CommandData cmdData)
        {
            InstanceGeneratorWizardForm hForm = new InstanceGeneratorWizardForm(this.BaseElement as PatternInstanceElement);
            FormSizeAndPositionSettings layoutForm = new FormSizeAndPositionSettings("DesignSystemConfiguration");
            layoutForm.Restore(hForm);
            DialogResult result = hForm.ShowDialog(Services.UIServices.Environment.MainWindow);
            // Runs before the result is checked, so the window geometry is kept whether the user
            // confirmed or cancelled.
            layoutForm.Save(hForm);
            if (result == DialogResult.OK)
            {
                // Changes reach the instance only on OK.
                hForm.ApplyOption();
            }
        }
    }
}
