/*
 * Defines a pattern editor command that opens a preview window for the current element through a
 * ValriRex preview provider. The command is shown only for element types listed in
 * supportedElements.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using System.Linq;

namespace GarmeLin.ValriRex.Editor
{

    internal class CommandShowPreview : PatternEditorCommand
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
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base query runs first, and then the visibility is set over it: the command shows
            // only when BaseElement.Type is found in supportedElements.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }

    }
}
