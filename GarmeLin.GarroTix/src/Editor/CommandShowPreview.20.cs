/*
 * Opens a preview window for the current pattern element, choosing a provider from the element's
 * Type. SubWorkWith and WorkWith elements use the grid provider, EntityManager elements use the
 * entity manager provider, and any other type opens nothing. Query shows the command only for
 * types listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework;
using GarmeLin.GarroTix.Resources;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
	internal partial class CommandShowPreview : PatternEditorCommand 
	{
		public override string Text
		{
			get { return "Show Preview";}
		}

		public override void Exec(Common.Framework.Commands.CommandData cmdData)
		{
			switch ((BaseElement as PatternInstanceElement).Type)
			{
				case "SubWorkWith":
				case "WorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider((PatternInstanceElement)(BaseElement)));
					break;
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider((PatternInstanceElement)(BaseElement)));
					break;
			}
		}

		public override void Query(Common.Framework.Commands.CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			base.Query (cmdData, status);
			// This runs after the base Query, so visibility here depends only on whether
			// supportedElements contains the element's type.
			status.Visible(supportedElements.Contains((BaseElement as PatternInstanceElement).Type));
		}

	}
}
