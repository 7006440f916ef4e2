/*
 * Adds a Show Preview command that opens a preview window, fed by a provider built from the
 * selected pattern element.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System;
using LanviRa.Utils.Preview;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using SELDAZO.Packages.Editors.UI;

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

			// Keeps the base status, then hides the command unless the element's type is listed in
			// supportedElements.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
