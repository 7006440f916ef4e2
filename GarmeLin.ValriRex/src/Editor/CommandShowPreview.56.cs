/*
 * Adds a "Show Preview" pattern-editor command that opens a preview window built from the selected
 * element and is visible only for element types in supportedElements.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;


namespace GarmeLin.ValriRex.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        public override string Text { get { return "Show Preview"; } }

        public override void Exec(CommandData cmdData) 
        {
           
            // Each execution wraps BaseElement in a new preview provider.
            LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
            

        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // After the base query fills status, visibility is limited to element types contained
            // in supportedElements.
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }
    }
}
