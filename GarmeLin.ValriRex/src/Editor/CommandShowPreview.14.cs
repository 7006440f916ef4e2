/*
 * Adds a "Show Preview" command that opens the preview window for the current element. Query keeps
 * the base status and only sets visibility, showing the command when BaseElement.Type is in
 * supportedElements.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	partial class CommandShowPreview : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text { get { return "Show Preview"; } }

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
