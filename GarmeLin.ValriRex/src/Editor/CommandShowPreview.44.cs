/*
 * Adds a Show Preview command that opens a preview of the current pattern element and is shown
 * only for supported element types.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using Artech.Packages.Patterns.Objects;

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
            // Wraps the current element in a preview provider and passes it to the preview window.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // Keeps the base status and hides the command for element types not in
            // supportedElements.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
