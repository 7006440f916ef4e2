/*
 * Opens a preview window for the pattern instance being edited, picking the preview provider from
 * the instance's Type; Query shows the command only when that Type is in supportedElements.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			string type = ((PatternInstanceElement)base.BaseElement).Type;
			// "EntityManager" gets the entity preview, while "WorkWith" and "SubWorkWith" share
			// the grid preview; any other type does nothing when run.
			if (type == "EntityManager")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)base.BaseElement));
			}
			else if (type == "WorkWith" || type == "SubWorkWith")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)base.BaseElement));
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(((PatternInstanceElement)base.BaseElement).Type));
		}
	}
}
