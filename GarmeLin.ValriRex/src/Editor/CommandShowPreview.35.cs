/*
 * Adds a "Show Preview" command to the pattern editor. The command opens a preview window fed by a
 * ValriRexPatternPreviewProvider for the selected element and is shown only for element types
 * listed in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using LanviRa.Utils.Preview;
using SELDAZO.Packages.Editors.UI;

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
            base.Query(cmdData, status);
            // Set after the base query so this type-based visibility is the value left on the
            // status.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
