/*
 * Opens a preview window for the selected pattern element by wrapping it in a ValriRex preview
 * provider, and shows the command only for supported element types.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewProvider prov = new ValriRexPatternPreviewProvider(BaseElement);
            global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(prov);
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Base Query runs first, then visibility is set by whether supportedElements lists the
            // element's type.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
