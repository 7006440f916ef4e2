/*
 * A modal property-grid editor for attribute reference lists. EditValue shows a dialog seeded with
 * the current value and returns the dialog's value only when the user confirms. Any other result
 * leaves the original value in place.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    class AttributeReferenceListEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // If the incoming value is not an AttributeReferenceList, the `as` cast hands the
            // dialog null. The using block disposes the dialog on every path.
            using (AttributeReferenceListEditorControl ctrl = new AttributeReferenceListEditorControl(value as AttributeReferenceList, context))
            {
                ctrl.StartPosition = FormStartPosition.CenterParent;
                // On Cancel or any other non-OK result, the original value is returned unchanged.
                if (UIServices.Environment.ShowModalDialog(ctrl) == DialogResult.OK)
                    value = ctrl.Value;
            }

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
