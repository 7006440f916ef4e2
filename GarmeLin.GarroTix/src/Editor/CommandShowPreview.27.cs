/*
 * Opens a preview window for the pattern element the command runs on, picking the preview provider
 * from the element's type. It also decides whether the command is shown.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Extensibility;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using System.Windows.Forms;

using SELDAZO.Packages.Editors.UI;
using GarmeLin.K2B.Common.Utils;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Utility;


namespace GarmeLin.GarroTix.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// WorkWith and SubWorkWith share the grid preview. Any type other than these and
			// EntityManager opens nothing.
			if (BaseElement.Type == "WorkWith" || BaseElement.Type == "SubWorkWith")
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(BaseElement));
			else if (BaseElement.Type == "EntityManager")
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(BaseElement));

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is set first, then visibility is overridden by whether the element
			// type is in supportedElements.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
