// Stand-in for the host IDE SDK: the image selection dialog, a plain form listing the model's images.
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Services
{
    public class SelectImageService
    {
        /// <summary>False (and no image) when the dialog is cancelled or nothing is chosen.</summary>
        public bool SelectImage(KBModel model, out LocalizableImageReference image)
        {
            image = null;
            using (var form = new Form { Text = "Select image" })
            {
                var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
                list.Items.AddRange(model.Objects.GetAll<Image>().Cast<object>().ToArray());
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (UIServices.Environment.ShowModalDialog(form) != DialogResult.OK || list.SelectedItem == null)
                    return false;
                image = new LocalizableImageReference((KBObject)list.SelectedItem);
                return true;
            }
        }
    }
}
