/*
 * Opens a preview window for the selected pattern element, using a preview provider built from
 * BaseElement. Query shows the command only when the element's type is found in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
    public partial class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";

        public override void Exec(CommandData cmdData)
        {
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base Query sets the default status first. Visibility is then set from the
            // element type.
            base.Query(cmdData, status);
            // The check uses LINQ Contains, so only types that are exactly listed make the command
            // visible.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }  
    }
}
