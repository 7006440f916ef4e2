/*
 * Opens a preview window for the selected pattern instance through a ValriRex preview provider,
 * and shows the command only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using GarmeLin.ValriRex;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider((PatternInstanceElement)BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after the base query, so this type check decides whether the
			// command appears.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
