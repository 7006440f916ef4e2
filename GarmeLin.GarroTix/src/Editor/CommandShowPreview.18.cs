/*
 * Adds a "Show Preview" pattern editor command whose Exec opens a preview window with a provider
 * chosen by the selected instance's type string, while Query shows the command only for types
 * listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}

		public override void Exec(CommandData cmdData)
		{
			string instanceType = ((PatternInstanceElement)BaseElement).Type;
			// Any other type falls through both checks and opens no window.
			if (instanceType == "EntityManager")
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
			else if (instanceType == "WorkWith" || instanceType == "SubWorkWith")
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));			
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(((PatternInstanceElement)BaseElement).Type));
		}
	}
}
