/*
 * Adds a Show Preview command that opens the preview window for the selected pattern element,
 * wrapped in a ValriRex preview provider.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.UI.Design;
using Jalnora.SELDAZO.Common.Helpers;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text { get; } = "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(base.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// The base status logic runs first, then the command is shown only for element types
			// listed in supportedElements.
			status.Visible(this.supportedElements.Contains(base.BaseElement.Type));
		}
	}
}
