/*
 * Opens a preview window for the edited element. WorkWith and SubWorkWith elements use a grid
 * preview provider, and EntityManager elements use an entity-manager provider. Query shows the
 * command only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using SELDAZO.Packages.Editors.UI;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;


namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview: PatternEditorCommand
	{
		public override string Text { get { return "Show Preview"; } }

		public override void Exec(CommandData cmdData)
		{
			string elemType = this.BaseElement.Type;
			// Any other element type falls through the switch, and no window opens.
			switch (elemType)
			{
				case "SubWorkWith":
				case "WorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement));
					break;
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)this.BaseElement));
					break;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// This comes after base.Query, so it sets visibility last.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
