/*
 * Adds a Show Preview command that wraps the selected element in a preview provider and passes it
 * to the preview window; the command is visible only for element types listed in
 * supportedElements.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Resources;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Custom;
namespace GarmeLin.ValriRex.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text
        {
            get { return "Show Preview"; }
        }

        public override void Exec(CommandData cmdData)
        {
            ValriRexPatternPreviewProvider previewProvider = new ValriRexPatternPreviewProvider(BaseElement);
            LanviRaPreviewWindow.GetPreviewWindow(previewProvider);
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base handling runs first, and then visibility is set by whether the element's
            // type is in supportedElements.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
