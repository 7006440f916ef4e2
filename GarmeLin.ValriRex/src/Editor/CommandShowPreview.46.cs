/*
 * Opens a preview window for the selected pattern element by wrapping BaseElement in a
 * ValriRexPatternPreviewProvider. The command is shown only when the element's type is in
 * supportedElements.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    internal partial class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; } }

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Visibility is set after the base Query runs, so the element-type check has the last
            // word on whether the command is shown.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
