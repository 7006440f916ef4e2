// Stand-in for the host IDE SDK: the attribute / variable selection dialog, a plain form listing the current model's attributes and domains as the filter asks.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Services
{
    public class SelectAttributeVariableService
    {
        /// <summary>The objects chosen (empty when the dialog is cancelled).</summary>
        public IList<object> SelectAttributeVariable(AttributeVariableDialogInfo info)
        {
            KBModel model = UIServices.KB.CurrentModel;
            var objects = new List<KBObject>();
            if (model != null && (info.Filter & TypedObjectKind.Attribute) != 0)
                objects.AddRange(model.Objects.GetAll<Attribute>());
            if (model != null && (info.Filter & TypedObjectKind.Domain) != 0)
                objects.AddRange(model.Objects.GetAll<Domain>());
            return Choose(info.DialogTitle ?? string.Empty, info.DialogAction ?? "OK", objects, info.MultiSelection ? SelectionMode.MultiExtended : SelectionMode.One);
        }

        /// <summary>A plain dialog listing the objects by name: those chosen (empty when it is cancelled).</summary>
        internal static IList<object> Choose(string title, string action, IEnumerable<KBObject> objects, SelectionMode mode)
        {
            using (var form = new Form { Text = title })
            {
                var list = new ListBox { Dock = DockStyle.Fill, SelectionMode = mode, DisplayMember = "Name" };
                list.Items.AddRange(objects.Cast<object>().ToArray());
                var ok = new Button { Text = action, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (UIServices.Environment.ShowModalDialog(form) != DialogResult.OK)
                    return new List<object>();
                return list.SelectedItems.Cast<object>().ToList();
            }
        }
    }
}
