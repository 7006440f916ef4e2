/*
 * Adds a Show Preview command that opens the preview window with a preview provider built from the
 * selected element. The command is visible only for element types found in supportedElements.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex;
using System.Linq;
namespace Artech . Patterns . ValriRex . Editor
{
    internal class CommandShowPreview : PatternEditorCommand
    {
        public override string Text => "Show Preview";
        public override void Exec ( CommandData cmdData )
        {
            global::K2B . Packages . Editors . UI . LanviRaPreviewWindow . GetPreviewWindow ( new ValriRexPatternPreviewProvider ( BaseElement ) ) ;
        }
        public override void Query ( CommandData cmdData , CommandStatus status )
        {
            base . Query ( cmdData , status ) ;
            // Unsupported element types hide the command rather than disabling it.
            status . Visible ( supportedElements . Contains ( BaseElement . Type ) ) ;
        }
    }
}
