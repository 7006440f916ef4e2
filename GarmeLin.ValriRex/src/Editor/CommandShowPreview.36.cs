/*
 * Adds a Show Preview command that opens the preview window for the selected element through a
 * ValriRexPatternPreviewProvider built from it.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Editor;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return "Show Preview";
			}
		}
		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Runs the base query first, then hides the command unless the element's type is in
			// supportedElements.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
