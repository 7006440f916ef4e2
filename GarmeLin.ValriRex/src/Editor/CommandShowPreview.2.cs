/*
 * Adds a "Show Preview" command to the pattern editor that opens a preview window for the selected
 * element.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.ValriRex.Editor
{
	public partial class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			// The command is visible only when the selected element's type is listed in
			// supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
