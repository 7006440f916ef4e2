/*
 * Adds a Show Preview command that opens a preview window for the selected pattern element. It is
 * offered only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using Jalnora.Common.Framework.PropertyEditing;
using System.ComponentModel;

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
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // After the base query runs, visibility is narrowed to elements whose Type appears in
            // supportedElements.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));

        }
    }
}
