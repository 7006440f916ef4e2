/*
 * Abstract modal editor for ResponsiveSizes values. Subclasses supply the dialog's row cells, the
 * value is edited in ResponsiveSizesEditorControl, and only OK replaces it.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI
{
    public abstract class ResponsiveSizesTypeEditor : UITypeEditor
	{
		/// <summary>
		/// The jagged array is built for each context and passed unchanged to the dialog
		/// constructor.
		/// </summary>
		public abstract string[][] GetRowCells(ITypeDescriptorContext context);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{

			// A value of any other type reaches the dialog as null.
			using (ResponsiveSizesEditorControl editor = new ResponsiveSizesEditorControl(value as ResponsiveSizes, GetRowCells(context)))
			{
				editor.StartPosition = FormStartPosition.CenterParent;

				if (UIServices.Environment.ShowModalDialog(editor) == DialogResult.OK)
					return editor.Value;
			}
			// On cancel, a value that is not a ResponsiveSizes comes back as null because of the
			// as cast.
			return value as ResponsiveSizes;
		}
	}
}
