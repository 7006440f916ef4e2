/*
 * Opens a preview window for the current pattern element, picking a preview provider from the
 * element's type string; Query hides the command for types outside supportedElements.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			string elementType = (string)BaseElement.Type;
			switch (elementType)
			{
				case "EntityManager":
					LanviRaPreviewProvider entityManagerPreviewProvider = new EntityManagerPreviewProvider(BaseElement);
					LanviRaPreviewWindow.GetPreviewWindow(entityManagerPreviewProvider);
					break;
				// Both SubWorkWith and WorkWith elements use the grid preview provider.
				case "SubWorkWith":
				case "WorkWith":
					LanviRaPreviewProvider gridObjectPreviewProvider = new GridObjectPreviewProvider(BaseElement);
					LanviRaPreviewWindow.GetPreviewWindow(gridObjectPreviewProvider);
					break;
				// Any other type opens no window.
				default:
					return;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after the base query has run, from whether supportedElements
			// contains the element's type.
			status.Visible(supportedElements.Contains((string)BaseElement.Type));
		}
	}
}
