/*
 * Edits a ResponsiveSizes property in a modal dialog, giving it the row cells of the designer node
 * that owns the property. The new value is taken only when the dialog returns OK; otherwise the
 * original value is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    public class ResponsiveSizesUITypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // GetRowCells runs before the dialog is built, so a failed lookup throws without
            // opening it; the using block disposes the dialog however it closed.
            using (ResponsiveSizesEditorControl editor = new ResponsiveSizesEditorControl(value as Artech.Genexus.Common.CustomTypes.ResponsiveSizes, GetRowCells(context)))
            {
                editor.StartPosition = FormStartPosition.CenterParent;
                if (UIServices.Environment.ShowModalDialog(editor) == DialogResult.OK)
                    value = editor.Value;
            }
            return value; 
        }
        
        /// <summary>
        /// Requires the property's owner to be BaseDesignerNodeAttributes whose node implements
        /// IGetRowsCells; failing either check throws FormDesignerUIException with a message naming
        /// the problem.
        /// </summary>
        private static String[][] GetRowCells(ITypeDescriptorContext context)
        {
            if (context.Instance is BaseDesignerNodeAttributes)
            {
                BaseDesignerNode node = ((BaseDesignerNodeAttributes)context.Instance).Node;
                if (node is IGetRowsCells)
                    return (node as IGetRowsCells).GetRowsCells();
                else
                    throw new FormDesignerUIException(String.Format(Messages.NodeDoesNotImplementIGetRowCells, node.InternalName));
            }
            else
                throw new FormDesignerUIException(Messages.ResponsiveSizesPropertyNotInNodeContainer);
        }
       
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
