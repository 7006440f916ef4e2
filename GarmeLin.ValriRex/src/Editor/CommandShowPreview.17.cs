/*
 * Opens a preview window for the selected pattern element by wrapping it in a preview provider.
 * Query keeps the base status and shows the command only for supported element types.
 */
using System;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework;
using global::SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	partial class CommandShowPreview : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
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
			// base.Query runs first so its status settings apply, and then visibility depends on
			// whether the element type is in supportedElements.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
