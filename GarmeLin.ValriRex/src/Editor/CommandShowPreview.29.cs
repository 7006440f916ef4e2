/*
 * Adds a "Show Preview" command. It is visible only for element types found in the inherited
 * supportedElements collection. When run, it wraps the selected element in a
 * ValriRexPatternPreviewProvider and passes that to LanviRaPreviewWindow.GetPreviewWindow.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Mockups.UI;
using LanviRa.Utils.Preview.JSON;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; } }

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base query runs first, and the type check then sets the command's visibility.
            base.Query(cmdData, status);

            status.Visible(this.supportedElements.Contains(BaseElement.Type));
        }
    }
}
