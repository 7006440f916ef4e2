/*
 * Adds a "Show Preview" pattern editor command that opens a preview window for the selected
 * element, picking the preview provider by element type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Action;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text { get { return "Show Preview"; } }

		public override void Exec(CommandData cmdData)
		{
			string elementType = BaseElement.Type;
			// WorkWith and SubWorkWith share the grid preview; any other type opens nothing.
			if (elementType == "EntityManager")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)BaseElement));
			}
			else if (elementType == "WorkWith" || elementType == "SubWorkWith")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)BaseElement));
			}

		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after the base query, from whether supportedElements holds the
			// element type.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}

	}
}
