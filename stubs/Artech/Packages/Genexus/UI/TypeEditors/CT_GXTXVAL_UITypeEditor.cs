// Stand-in for the host IDE SDK: the property editor of a control's fixed values (edited in a modal dialog).
using System.ComponentModel;
using System.Drawing.Design;

namespace Artech.Packages.Genexus.UI.TypeEditors
{
    public class CT_GXTXVAL_UITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;
    }
}
