/*
 * Adds a "Show Preview" command that opens a preview window for the selected pattern element.
 * Query shows the command only for element types in supportedElements. Exec wraps BaseElement in a
 * ValriRexPatternPreviewProvider and hands it to LanviRaPreviewWindow.GetPreviewWindow.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using Artech.Packages.Patterns.Specification;
using SELDAZO.Packages.Editors.UI;
using GarmeLin.ValriRex.Resources;

namespace GarmeLin.ValriRex.Editor
{
    partial class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            get { return "Show Preview"; }
        }
        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow
                .GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // This runs after base.Query, so the supportedElements check sets the command's
            // visibility last.
            status.Visible(Enumerable.Contains(supportedElements, this.BaseElement.Type));
        }
    }
}
