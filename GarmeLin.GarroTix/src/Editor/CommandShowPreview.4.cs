/*
 * Editor command that opens a preview window for a pattern instance, choosing a preview provider
 * by the instance's type string, and shows itself only for types found in supportedElements.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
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
			string instanceType;

			instanceType = ((PatternInstanceElement)BaseElement).Type;

			// WorkWith and SubWorkWith share the grid provider, and EntityManager gets its own;
			// any other type string matches no case and opens nothing.
			switch (instanceType)
			{
				case "WorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
					break;
				case "SubWorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
					break;
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
					break;
			}
		}

		public override void Query(CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after base.Query, so this membership check has the final say.
			status.Visible(supportedElements.Contains(((PatternInstanceElement)BaseElement).Type));
		}
	}
}
