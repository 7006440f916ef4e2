/*
 * Defines a pattern editor command that opens a preview window for the selected element and is
 * shown only for element types in supportedElements.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Editor;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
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
			// The preview provider wraps the command's current element, so the preview shows that
			// element.
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is set first, and visibility is then limited to the supported
			// element types.
			base.Query(cmdData, status);			
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
