/*
 * Opens a modal dialog to edit a DefaultSemanticDateRangeSetCollection property and returns the
 * dialog's value only when the user confirms with OK.
 */
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    internal class DefaultSemanticDateRangeSetCollectionEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // If the current value is of another type, the as cast passes null to the dialog. The
            // using block disposes the form once it closes.
            using (var form = new DefaultSemanticDateRangeSetCollectionEditorControl(value as DefaultSemanticDateRangeSetCollection, context))
            {
                form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                if (UIServices.Environment.ShowModalDialog(form) == System.Windows.Forms.DialogResult.OK)
                {
                    value = form.Value;
                }
            }
            // On Cancel or any result other than OK, the original value is returned unchanged and
            // the property keeps it.
            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
