/*
 * Adds an editor command that opens a preview window for the pattern element it was created on,
 * wrapping that element in a RaltaVioPatternPreviewProvider. Query runs the base status handling,
 * then shows the command only for element types listed in supportedElements.
 */
using System.Linq;
using Artech.Architecture.Common;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		// The element types and constructor, as in 012's CommandShowPreview: the preview
		// shows the prompt's web form.
		private readonly string[] supportedElements = new string[] { "Prompt" };

		public CommandShowPreview(PatternInstanceElement onElement) : base(onElement) { }

		public override string Text { get => "Show Preview"; }

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new RaltaVioPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Visibility is set after base.Query, so a "Prompt" element shows the command and any
			// other type hides it.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
