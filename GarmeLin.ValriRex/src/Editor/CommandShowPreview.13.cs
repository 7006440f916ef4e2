/*
 * Offers a Show Preview command that opens a preview window for the selected pattern instance
 * element, through a ValriRex preview provider.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;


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
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider((PatternInstanceElement)this.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// The base query fills the status first. Visibility is then set by whether the
			// element's Type is listed in supportedElements.
			status.Visible(((IEnumerable<string>)supportedElements).Contains(((PatternInstanceElement)this.BaseElement).Type));
		}
	}
}
