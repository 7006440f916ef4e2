/*
 * Opens a preview window for the current pattern element by wrapping BaseElement in a
 * ValriRexPatternPreviewProvider, and shows the command only for supported element types.
 */
using System.Linq;

using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // The base query runs first, then visibility is set by whether BaseElement.Type
            // appears in supportedElements.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
