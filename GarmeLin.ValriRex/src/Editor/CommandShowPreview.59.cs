/*
 * Editor command that opens a preview window for the selected pattern element, wrapping it in a
 * preview provider.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Helpers;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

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

            // The base query runs first. Visibility is then set by whether the element's type is
            // in supportedElements.
            base.Query(cmdData, status);
            {
                status.Visible(supportedElements.Contains(BaseElement.Type));
            }
        }
    }
}
