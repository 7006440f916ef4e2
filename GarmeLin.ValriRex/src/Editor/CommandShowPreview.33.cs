/*
 * Editor command that opens a preview window for the selected pattern element, offered only for
 * element types found in supportedElements.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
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
            global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // base.Query sets the default status first, and visibility is then decided only by
            // whether BaseElement.Type is in supportedElements.
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
    }
}
