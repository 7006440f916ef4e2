/*
 * Adds a Show Preview command that opens a preview window for the selected pattern element and is
 * shown only for supported element types.
 */
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using global::SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{

    partial class CommandShowPreview : PatternEditorCommand
    {

        public override string Text { get => "Show Preview"; }

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Runs after base.Query so this visibility rule applies last; the element's type must
            // appear in supportedElements.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
