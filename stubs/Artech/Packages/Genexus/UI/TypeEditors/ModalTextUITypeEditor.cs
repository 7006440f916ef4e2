// Stand-in for the host IDE SDK: edits a text property in a modal dialog, as source of a part (GetPartType).
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.FrameworkDE.Text;

namespace Artech.Packages.Genexus.UI.TypeEditors
{
    public abstract class ModalTextUITypeEditor : UITypeEditor
    {
        protected abstract Guid GetPartType();

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        /// <summary>On OK the text comes back (through the property's converter when the property is not a string); otherwise the value as given.</summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var form = new Form { Text = context?.PropertyDescriptor?.DisplayName ?? string.Empty, Width = 600, Height = 400 })
            {
                var editor = new TextEditor { Dock = DockStyle.Fill, Text = value?.ToString() ?? string.Empty };
                editor.SetConfiguration(Guid.Empty, GetPartType());
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                form.Controls.Add(editor);
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.CancelButton = cancel;
                if (UIServices.Environment.ShowModalDialog(form) != DialogResult.OK)
                    return value;
                Type type = context?.PropertyDescriptor?.PropertyType;
                if (type == null || type == typeof(string) || type == typeof(object))
                    return editor.Text;
                return context.PropertyDescriptor.Converter.ConvertFromString(context, System.Globalization.CultureInfo.InvariantCulture, editor.Text);
            }
        }
    }
}
