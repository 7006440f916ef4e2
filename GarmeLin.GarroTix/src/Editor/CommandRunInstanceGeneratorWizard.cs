/*
 * Runs the instance generator wizard for the element and applies the chosen option on OK. The form
 * comes from K2BESEditorHelper.WizardFormProvider. Its saved size and position under the
 * DesignSystemConfiguration key are restored before the modal dialog opens and saved after it
 * closes, whatever the result.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.InstanceGeneratorWizard;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using Artech.Common.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
    public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
    {
        public CommandRunInstanceGeneratorWizard(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
            
        }
        public override string Text
        {
            get {
                // The label depends on the element's Name: exactly "workWith" gives the change
                // work-with text, and any other name gives the change entity manager text.
                return BaseElement.Name == "workWith" ? GarmeLin.GarroTix.Resources.Messages.CmdChangeWorkWith : GarmeLin.GarroTix.Resources.Messages.CmdChangeEntityManager;
            }
        }
        

        public override void Exec(CommandData cmdData)
        {
            Form form = K2BESEditorHelper.WizardFormProvider(this.BaseElement);
            FormSizeAndPositionSettings formSizePositionSettings = new FormSizeAndPositionSettings("DesignSystemConfiguration");
            formSizePositionSettings.Restore(form);
            // ShowDialog blocks until the wizard closes, with the main window as owner.
            System.Windows.Forms.DialogResult result = form.ShowDialog(UIServices.Environment.MainWindow);
            formSizePositionSettings.Save(form);
            // Only OK applies the option, and for that call the form is used through
            // IInstanceGeneratorWizardForm.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                (form as IInstanceGeneratorWizardForm).ApplyOption();               
            }
        }

    }
}
