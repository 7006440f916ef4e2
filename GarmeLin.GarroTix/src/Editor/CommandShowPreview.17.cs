/*
 * Editor command that opens a preview window for the selected pattern element, picking an
 * entity-manager or grid preview provider from the element's type string.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using global::SELDAZO.Packages.Editors.UI;
	using LanviRa.Utils.Preview;
	using System.Linq;

	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}

		public override void Exec(CommandData cmdData)
		{
			// Any type other than the three listed cases opens nothing, and both WorkWith variants
			// share the grid provider.
			switch (BaseElement.Type)
			{
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
					break;
				case "WorkWith":
				case "SubWorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
					break;
			}
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is decided only by whether the element's type is in supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
