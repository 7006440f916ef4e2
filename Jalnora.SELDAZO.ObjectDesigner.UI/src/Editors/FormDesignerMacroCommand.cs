/*
 * Binds the generic editor macro command to the form designer editor and its designer nodes,
 * adding nothing of its own.
 */
using System.Windows.Forms;
using Artech.Common.Controls.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    internal class FormDesignerMacroCommand : EditorMacroCommand<FormDesignerEditor, BaseDesignerNode>
    {
        public FormDesignerMacroCommand()
        {
        }
    }
}
