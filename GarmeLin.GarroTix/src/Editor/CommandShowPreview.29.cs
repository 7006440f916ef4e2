/*
 * Shows a preview window for the current pattern element and chooses the preview provider by the
 * element's type. WorkWith and SubWorkWith use a grid provider, and EntityManager uses its own
 * provider. Query hides the command for any other type.
 */
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using JalmeTec.Patterns.Custom;
using JalmeTec.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using Artech.Architecture.Common.Descriptors;
using System.Linq;
using Jalnora.SELDAZO.Common;
using System;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		/// <summary>
		/// This list must match the types handled in Exec, or a visible command would do nothing.
		/// </summary>
		static List<string> supportedElements = new List<string> { "WorkWith", "SubWorkWith", "EntityManager" };
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			string type = BaseElement.Type;
			if (type == "WorkWith" || type == "SubWorkWith")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(BaseElement));
				return;
			}
			if (type == "EntityManager") {
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(BaseElement));
				return;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after the base query, so it overrides whatever the base set.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}

}
