/*
 * Opens a preview window for the current pattern element by wrapping it in a
 * RaltaVioPatternPreviewProvider. The command shows only for element types listed in
 * supportedElements.
 */
using Artech.Common.Framework.Commands;
using GarmeLin.RaltaVio.Resources;
using Artech.Udm.Framework;
using System;
using Artech.Common.Framework.Selection;
using System.Linq;
using SELDAZO.Packages.Editors.UI;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;



namespace GarmeLin.RaltaVio.Editor
{
	partial class CommandShowPreview : PatternEditorCommand
	{
		public override string Text => "Show Preview";

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new RaltaVioPatternPreviewProvider(BaseElement));
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Runs after the base status is set. Visibility depends only on whether the element's
			// Type is in supportedElements.
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
