// Stand-in for the host IDE SDK: the object selection dialog, a plain form listing the current model's objects of the chosen types that the filters accept.
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace Artech.Core.UI.Dialogs
{
    public class SelectObjectDialog : Form
    {
        readonly ListBox m_objects = new ListBox { Dock = DockStyle.Fill };

        public SelectObjectDialog()
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(m_objects);
            Controls.Add(ok);
            AcceptButton = ok;
            Text = "Select Object";
        }

        public KBObject SelectedObject => m_objects.SelectedItem as KBObject;

        public void CreateDialog(SelectObjectOptions options)
        {
            KBModel model = UIServices.KB.CurrentModel;
            m_objects.SelectionMode = options.MultipleSelection ? SelectionMode.MultiExtended : SelectionMode.One;
            m_objects.Items.Clear();
            if (model != null)
                m_objects.Items.AddRange(options.ObjectTypes.SelectMany(t => t.GetObjects(model)).Where(o => options.Filters.All(accepts => accepts(o))).Cast<object>().ToArray());
        }
    }
}
