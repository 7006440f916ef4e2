/*
 * Adds a pattern editor command that opens a preview window for the selected element by wrapping
 * BaseElement in a ValriRexPatternPreviewProvider. Query keeps the base status and then shows the
 * command only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common;
using LanviRa.Utils.Preview;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; }}

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement)); 
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Visibility is set after the base call, so this type check decides the final state.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
