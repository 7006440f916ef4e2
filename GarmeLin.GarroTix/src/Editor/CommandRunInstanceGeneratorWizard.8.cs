/*
 * An editor command that opens the instance generator wizard for the selected pattern element. Its
 * label depends on whether that element is named "workWith". The wizard's size and position are
 * restored before it is shown, under the "DesignSystemConfiguration" key.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI;
using System;
using System.Drawing;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
	{
		public override Image Image
		{
			get { return LanviRa.Resources.Icons.Orders.ToBitmap(); }
		}

		public override string Text
		{
			get
			{
				if (this.BaseElement.Name == "workWith")
					return Messages.CmdChangeWorkWith;
				else
					return Messages.CmdChangeEntityManager;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			InstanceGeneratorWizardForm dlg = new InstanceGeneratorWizardForm(this.BaseElement);

			LanviRa.Utils.UI.FormSizeAndPositionSettings settings = new LanviRa.Utils.UI.FormSizeAndPositionSettings("DesignSystemConfiguration");
			settings.Restore(dlg);

			System.Windows.Forms.DialogResult result = dlg.ShowDialog(UIServices.Environment.MainWindow);

			// Saving happens whatever the dialog result, so a cancelled wizard still keeps its
			// size and position.
			settings.Save(dlg);

			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// The chosen options are applied only after OK.
				dlg.ApplyOption();
			}
		}
	}
}
