/*
 * Opens the instance generator wizard for the selected pattern instance element. The command's
 * label depends on the element's name. The form's size and position are restored and saved under
 * the "DesignSystemConfiguration" key, and the chosen option is applied only when the dialog
 * returns OK.
 */
using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Services;


namespace GarmeLin.GarroTix.Editor
{
	public class CommandRunInstanceGeneratorWizard : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.Icons.Orders.ToBitmap(); }
		}

		public override string Text
		{
			get 
			{
				// Only an element named exactly "workWith" gets the work-with label; every other
				// name gets the entity manager label.
				if ((this.BaseElement as PatternInstanceElement).Name == "workWith")
				{
					return Resources.Messages.CmdChangeWorkWith;
				}
				return Resources.Messages.CmdChangeEntityManager;
			}
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			InstanceGeneratorWizardForm frm = new InstanceGeneratorWizardForm(this.BaseElement as PatternInstanceElement);
			LanviRa.Utils.UI.FormSizeAndPositionSettings settings = new LanviRa.Utils.UI.FormSizeAndPositionSettings("DesignSystemConfiguration");
			settings.Restore(frm);
			System.Windows.Forms.DialogResult result = frm.ShowDialog(UIServices.Environment.MainWindow);
			// Saving before the result is checked keeps size and position even when the dialog is
			// cancelled.
			settings.Save(frm);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				frm.ApplyOption();
			}
		}
	}
}
