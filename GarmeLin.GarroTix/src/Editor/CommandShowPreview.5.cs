/*
 * Adds a "Show Preview" command to the pattern editor. Exec picks a preview provider from the
 * selected element's type and passes it to LanviRaPreviewWindow.GetPreviewWindow. Query sets the
 * command's visibility from supportedElements.
 */
using System;
using System.Linq;
using System.Windows.Forms;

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
			string previewElementType = ((PatternInstanceElement)this.BaseElement).Type;
			// EntityManager elements get an entity-manager provider, WorkWith and SubWorkWith
			// share the grid provider, and any other type does nothing.
			if (previewElementType == "EntityManager")
			{
				EntityManagerPreviewProvider provider = new EntityManagerPreviewProvider((PatternInstanceElement)this.BaseElement);
				LanviRaPreviewWindow previewForm = LanviRaPreviewWindow.GetPreviewWindow(provider);
			}
			else if (previewElementType == "WorkWith" || previewElementType == "SubWorkWith")
			{
				GridObjectPreviewProvider provider = new GridObjectPreviewProvider((PatternInstanceElement)this.BaseElement);
				LanviRaPreviewWindow previewForm = LanviRaPreviewWindow.GetPreviewWindow(provider);
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// The base query runs first, then visibility is set by whether the element's type is
			// in supportedElements.
			if (supportedElements.Contains(((PatternInstanceElement)this.BaseElement).Type))
				status.Visible(true);
			else
				status.Visible(false);
		}
	}
}
