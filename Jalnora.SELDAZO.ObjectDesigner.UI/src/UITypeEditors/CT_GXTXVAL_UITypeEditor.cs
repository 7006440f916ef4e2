/*
 * A TXVAL property editor that can be used from the designer. It opens the edit dialog itself,
 * seeded with the current value and, when one can be found, with the typed object being edited. It
 * returns the dialog's values only when the user confirms. Without a service provider it returns
 * the value untouched and shows no UI.
 */
using System;
using Artech.Packages.Genexus.UI.TypeEditors;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors
{
    public class CT_GXTXVAL_UITypeEditor : Artech.Packages.Genexus.UI.TypeEditors.CT_GXTXVAL_UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Ignore context services and do not allow interactive UI, when not provider (preview)
            if (provider == null)
                return value;

            using (CT_GXTXVAL_EditorControl ctrl = new CT_GXTXVAL_EditorControl())
            {
                ITypedObject to = this.GetTypedObject(context.Instance);
                if (to != null)
                {
                    ctrl.TypedObject = to;
                }
                // A null value starts the dialog with an empty TXVAL object. A value of another
                // type becomes null through the `as` cast.
                ctrl.TXVALValues = (value == null) ? new CT_GXTXVAL_type() : (value as CT_GXTXVAL_type);

                // Any result other than OK keeps the incoming value.
                if (ctrl.ShowDialog() == DialogResult.OK)
                    value = ctrl.TXVALValues;
            }

            PropertiesObject obj = PropertiesObject.GetFrom(context.Instance);

            return value;
        }

        //Obtengo el objeto al cual le estoy editando la propiedad, sea un objeto tipado o un nodo de diseño.
        private ITypedObject GetTypedObject(object o)
        {
            // The instance is used directly when it is typed. Otherwise its PropertiesObject is
            // tried, first as a typed object and then as designer node attributes, whose node
            // supplies the typed object. In every other case the result is null.
            ITypedObject to = o as ITypedObject;
            if (to == null)
            {
                PropertiesObject obj = PropertiesObject.GetFrom(o);
                if (obj is ITypedObject)
                    return obj as ITypedObject;
                else if (obj != null && obj is BaseDesignerNodeAttributes)
                    return (((BaseDesignerNodeAttributes)obj).Node as IGetTypedObject).GetTypedObject();
            }
            return to;
        }
    }
}
