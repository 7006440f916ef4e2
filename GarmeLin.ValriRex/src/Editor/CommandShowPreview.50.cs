/*
 * Opens a preview window for the selected pattern element by wrapping it in a
 * ValriRexPatternPreviewProvider, and shows the command only for element types listed in
 * supportedElements.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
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

            // The base status is applied first, and visibility is then limited to element types
            // contained in supportedElements.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
