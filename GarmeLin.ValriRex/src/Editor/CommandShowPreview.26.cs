/*
 * Offers a "Show Preview" command that opens a preview window, using a
 * ValriRexPatternPreviewProvider built on the command's BaseElement.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Editor;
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
			// base.Query runs first, then visibility is set from whether the element's Type is
			// listed in supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
