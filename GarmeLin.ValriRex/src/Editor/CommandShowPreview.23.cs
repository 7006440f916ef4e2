/*
 * Adds a "Show Preview" command that is visible only for element types found in supportedElements.
 * When run, it opens a preview window fed by a provider built around the selected element.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
    internal partial class CommandShowPreview : PatternEditorCommand
    {
        #region Properties

        public override string Text
        {
            get { return "Show Preview"; }
        }

        #endregion

        public override void Exec(CommandData cmdData)
        {            
            // A new provider is built on each run, wrapping the element that is current when the
            // command executes.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
