/*
 * Editor command that opens a preview window built around the selected pattern element, visible
 * only for element types listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            // The current element is wrapped in a preview provider for GetPreviewWindow, and the
            // returned window is not kept.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(base.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is set first, then visibility is narrowed by the element's Type.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(base.BaseElement.Type));
        }
    }
}
