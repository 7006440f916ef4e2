/*
 * Adds a Show Preview command that opens a preview window fed by a provider built on the selected
 * element, and shows it only for element types in supportedElements.
 */
using Artech.Common.Framework.Commands;
using SELDAZO.Packages.Editors.UI;
using Artech.Packages.Patterns.Custom;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}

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
