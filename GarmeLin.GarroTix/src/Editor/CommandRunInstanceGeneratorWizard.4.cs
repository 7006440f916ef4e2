/*
 * Opens the instance generator wizard on the selected pattern element and applies its options only
 * when the user confirms. The wizard's size and position are restored before it is shown and saved
 * after it closes.
 */
using System;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using LanviRa.Utils.UI;

namespace GarmeLin.GarroTix.Editor
{
	public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
	{
		public override System.Drawing.Image Image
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
				// The menu label reads as a work-with change when the element is named "workWith",
				// and as an entity-manager change otherwise.
				return this.BaseElement.Name == "workWith" ? GarmeLin.GarroTix.Resources.Messages.CmdChangeWorkWith : GarmeLin.GarroTix.Resources.Messages.CmdChangeEntityManager;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			InstanceGeneratorWizardForm wizard = new InstanceGeneratorWizardForm(this.BaseElement as Jalnora.Packages.Patterns.Objects.PatternInstanceElement);
			FormSizeAndPositionSettings settings = new FormSizeAndPositionSettings("DesignSystemConfiguration");
			settings.Restore(wizard);

			DialogResult dialogResult = wizard.ShowDialog(UIServices.Environment.MainWindow);
			// The saved size and position persist whether the wizard closes with OK or not.
			settings.Save(wizard);
			if (dialogResult == System.Windows.Forms.DialogResult.OK)
			{
				wizard.ApplyOption();
			}
		}
	}
}
