/*
 * Adds a "Show Preview" editor command. Exec wraps the selected element in a
 * ValriRexPatternPreviewProvider and passes it to LanviRaPreviewWindow.GetPreviewWindow. Query
 * shows the command only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex.Resources;
using Message = GarmeLin.ValriRex.Resources.Messages;
using global::SELDAZO.Packages.Editors.UI;
namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; } }

        public override void Exec(CommandData cmdData)
        {
            // BaseElement is cast to PatternInstanceElement.
            ValriRexPatternPreviewProvider previewProvider = new ValriRexPatternPreviewProvider((PatternInstanceElement)this.BaseElement);
            LanviRaPreviewWindow.GetPreviewWindow(previewProvider);
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Only visibility is set here, so the enabled state comes from base.Query.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
