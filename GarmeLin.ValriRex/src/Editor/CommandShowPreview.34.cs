/*
 * Shows a preview window for the selected pattern element, using a ValriRexPatternPreviewProvider
 * built around BaseElement.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.ValriRex.Editor
{
	using Artech.Packages.Patterns.Objects;
	using global::SELDAZO.Packages.Editors.UI;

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
			// The base status is applied first, then visibility is narrowed to elements whose Type
			// appears in supportedElements.
			base.Query(cmdData, status);

			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
