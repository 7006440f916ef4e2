/*
 * Editor command that opens a preview window for the current pattern element, choosing the preview
 * provider from the element's type; Query hides the command for types outside supportedElements.
 */
using System.Linq;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return "Show Preview";
			}
		}
		public override void Exec(CommandData cmdData)
		{
			string elementType = (string)BaseElement.Type;
			// Any other element type matches no case, so no preview window is opened.
			switch (elementType)
			{
				case "WorkWith":
				case "SubWorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
					break;
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
					break;
			}
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// This is set after the base query, so any visibility the base sets is replaced by
			// this type check.
			status.Visible(supportedElements.Contains((string)BaseElement.Type));
		}
	}
}
