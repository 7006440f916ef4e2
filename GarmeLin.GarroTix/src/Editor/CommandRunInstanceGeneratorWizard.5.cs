/*
 * Opens the instance generator wizard for the selected pattern element as a modal dialog over the
 * main window. The window's size and position are restored before it is shown and saved after it
 * closes. The chosen option is applied only when the user confirms with OK.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.UI.Commands;
using System.Drawing;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UI.Actions;
using Artech.Packages.Patterns.Genexus;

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
				// The caption depends only on the element name: "workWith" gets the work-with
				// text, and any other name gets the entity manager text.
				if (this.BaseElement.Name == "workWith")
				{
					return GarmeLin.GarroTix.Resources.Messages.CmdChangeWorkWith;
				}
				else
				{
					return GarmeLin.GarroTix.Resources.Messages.CmdChangeEntityManager;
				}
			}
		}

		public override void Exec(CommandData cmdData)
		{
			InstanceGeneratorWizardForm generatorForm;
			LanviRa.Utils.UI.FormSizeAndPositionSettings sizeAndPositionSettings;
			generatorForm = new InstanceGeneratorWizardForm(this.BaseElement as PatternInstanceElement);
			sizeAndPositionSettings = new LanviRa.Utils.UI.FormSizeAndPositionSettings(@"DesignSystemConfiguration");
			// Restoring before ShowDialog makes the saved geometry apply when the form opens.
			sizeAndPositionSettings.Restore(generatorForm);

			DialogResult res = generatorForm.ShowDialog(UIServices.Environment.MainWindow);

			// Saving happens whatever the dialog result, so size and position changes persist even
			// when the wizard is cancelled.
			sizeAndPositionSettings.Save(generatorForm);
				
			if (res == DialogResult.OK)
			{
				// ApplyOption runs after the form has closed, and only on OK; on any other result
				// the element is not changed.
				generatorForm.ApplyOption();
			}
		}

	}
}
