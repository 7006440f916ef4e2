/*
 * Opens the instance generator wizard for the current pattern element and applies the chosen
 * option only when the user confirms. The dialog's size and position are restored before it opens
 * and saved whenever it closes.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Common.Packages;
using Artech.Packages.Patterns.Custom;
using Artech.Template.Base.Helpers;
using Artech.Template.Base.Helpers.WorkWithWeb;
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Common;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Patterns;
using Artech.Common.UI.Framework.Selectors;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Helpers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public override Image Image
        {
            get
            {
                return LanviRa.Resources.Icons.Orders.ToBitmap();
            }
        }

        public override string Text
        {
            get
            {
                // The caption depends on the element name. Only "workWith" gets the work-with
                // text, and every other name gets the entity manager text.
                if (this.BaseElement.Name == "workWith")
                    return GarmeLin.GarroTix.Resources.Messages.CmdChangeWorkWith;
                else
                    return GarmeLin.GarroTix.Resources.Messages.CmdChangeEntityManager;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            InstanceGeneratorWizardForm form = new InstanceGeneratorWizardForm(this.BaseElement);

            // Geometry is stored under the "DesignSystemConfiguration" key, so any form saved with
            // that key shares this stored size and position.
            var settings = new FormSizeAndPositionSettings("DesignSystemConfiguration");
            settings.Restore(form);

            // Settings are saved on both the cancel and OK paths, so the window layout persists
            // even when nothing is applied.
            if (form.ShowDialog(UIServices.Environment.MainWindow) != DialogResult.OK)
            {
                settings.Save(form);
                return;
            }

            settings.Save(form);
            form.ApplyOption();
        }

        /// <summary>
        /// Adds no conditions of its own, leaving the command state entirely to the base class.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
        }
    }
}
