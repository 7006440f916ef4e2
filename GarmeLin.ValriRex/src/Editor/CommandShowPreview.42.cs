/*
 * Opens a preview window for the selected pattern element through a
 * ValriRexPatternPreviewProvider. The command is visible only for element types contained in
 * supportedElements.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using Artech.Common.Properties;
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
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is set first, and visibility is then narrowed by the element's type.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
