/*
 * Adds a "Show Preview" command that opens a preview window for the selected element through a
 * ValriRexPatternPreviewProvider.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{
    internal partial class CommandShowPreview : PatternEditorCommand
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
            // The base sets the state first, and then this call shows the entry only when the
            // element's Type is in supportedElements.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
