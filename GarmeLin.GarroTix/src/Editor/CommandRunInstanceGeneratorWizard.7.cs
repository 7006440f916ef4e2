/*
 * Opens the instance generator wizard for the selected pattern instance element as a modal dialog
 * owned by the main window. The wizard's chosen option is applied only when the user confirms with
 * OK. Its size and position are restored from, and saved back to, the "DesignSystemConfiguration"
 * settings.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	public class CommandRunInstanceGeneratorWizard : PatternEditorCommand
	{
		public override Image Image
		{
			get
			{
				return Icons.Orders.ToBitmap();
			}
		}

		public override string Text
		{
			get
			{
				// An element named "workWith" gets the work-with label, and every other name gets
				// the entity-manager label.
				if (this.BaseElement.Name != "workWith")
					return Patterns.GarroTix.Resources.Messages.CmdChangeEntityManager;
				else
					return Patterns.GarroTix.Resources.Messages.CmdChangeWorkWith;
			}
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			InstanceGeneratorWizardForm form;
			form = new InstanceGeneratorWizardForm((PatternInstanceElement)BaseElement);
			FormSizeAndPositionSettings formSizeAndPosition = new FormSizeAndPositionSettings("DesignSystemConfiguration");
			formSizeAndPosition.Restore(form);
			DialogResult result = form.ShowDialog(Jalnora.Architecture.UI.Framework.Services.UIServices.Environment.MainWindow);
			// Size and position are saved before the result is checked, so they persist even when
			// the wizard is cancelled.
			formSizeAndPosition.Save(form);
			if (result == DialogResult.OK)
			{
				form.ApplyOption();
			}
		}
	}
}
