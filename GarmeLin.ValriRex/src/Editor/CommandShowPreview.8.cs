/*
 * Adds a "Show Preview" command that passes a ValriRexPatternPreviewProvider built from the
 * selected element to LanviRaPreviewWindow.GetPreviewWindow.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;


namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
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
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// The base state is kept, and the entry is visible only when BaseElement.Type appears
			// in supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
