using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // LanviRaEditorsUIPackage registers this editor for EnumValuesPills. A modal grid of the pills
    // (enum value name, text, class): OK gives the rows as the new value, Cancel keeps the old one.
    public class EnumValuesPillsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var pills = new BindingList<EnumValuePill>(((value as EnumValuesPills)?.Pills ?? Enumerable.Empty<EnumValuePill>())
                .Select(p => new EnumValuePill(p.EnumValueName, p.Text, p.Class)).ToList());
            using (var form = new Form { Text = "Enum Values Pills", Width = 480, Height = 320, StartPosition = FormStartPosition.CenterParent })
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = pills, AllowUserToAddRows = true };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (UIServices.Environment.ShowModalDialog(form) == DialogResult.OK)
                    value = new EnumValuesPills(pills.ToList());
            }
            return value;
        }
    }
}
