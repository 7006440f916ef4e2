/*
 * Adds a "Show Preview" editor command that opens a preview window fed by a provider built around
 * the selected element.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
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
			// Visibility is set after the base query: the entry shows only when the element's type
			// is in supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
