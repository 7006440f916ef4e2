/*
 * Opens a preview window for the edited pattern element and picks the preview provider from the
 * element's type string. Query hides the command unless that type is listed in supportedElements.
 */
using Artech.Common.Framework.Commands;
using System;
using GarmeLin.WorkWithDevices.Sections;
using System.Linq;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{ get { return "Show Preview"; } }

		public override void Exec(Common.Framework.Commands.CommandData cmdData)
		{
			string elementType = BaseElement.Type;
			// EntityManager elements get their own provider, while WorkWith and SubWorkWith share
			// the grid provider; any other type opens no window.
			if (elementType == "EntityManager")
			{
				PatternInstanceElement workWithSection =
				  (PatternInstanceElement)BaseElement;
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(workWithSection));
			}
			else if (elementType == "WorkWith" || elementType == "SubWorkWith")
			{
				PatternInstanceElement workWithSection =
				  (PatternInstanceElement)BaseElement;
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(workWithSection));
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);
			// This runs after base.Query, so this visibility call is the last one applied.
			status.Visible((supportedElements.Contains(BaseElement.Type)));
		}

	}
}
