/*
 * Opens a preview window for the edited pattern element, choosing the preview provider from the
 * element's type. Query controls whether the command is visible, based on whether
 * supportedElements contains that type.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return "Show Preview";
			}
		}
		#endregion


		#region Methods

		public override void Exec(CommandData cmdData)
		{
			// The type is cast to string and compared as text. A type other than the three names
			// below opens no window.
			string objectType = (string)this.BaseElement.Type;

			if (objectType == "WorkWith" || objectType == "SubWorkWith")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)this.BaseElement));
			}
			else if (objectType == "EntityManager")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)this.BaseElement));
			}
		}

		public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);

			// Visibility is set after the base query runs, so this check decides whether the
			// command shows.
			status.Visible(supportedElements.Contains((string)this.BaseElement.Type));
		}

		#endregion
	}
}
