/*
 * Opens a preview window built over the selected element, and shows the command only for element
 * types in supportedElements.
 */
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			// Only visibility changes here, and the rest of the status stays as base.Query set it.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
