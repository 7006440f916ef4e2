// Stand-in for the host IDE SDK: the editor of a pattern's part of an object, with its "apply this pattern on save"
// check box.
using System.Windows.Forms;

namespace Artech.Packages.Patterns.UI.Editor
{
    public class PatternVirtualPartItemEditor : UserControl
    {
        public PatternVirtualPartItemEditor()
        {
            Controls.Add(new CheckBox { Name = "cbApplyPattern", Text = "Apply this pattern on save", Dock = DockStyle.Top });
        }
    }
}
