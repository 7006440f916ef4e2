/*
 * Opens a preview window built from the selected pattern element, and shows the command only for
 * element types listed in supportedElements.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
	internal partial class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after the base query has run, from whether BaseElement.Type is in
			// supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
