/*
 * Base class for modal property-grid editors of ConditionalThemeClasses values. EditValue opens a
 * ConditionalThemeClassesHTMLEditor dialog, seeded with the current value and the class names that
 * the subclass's GetAvailableClasses returns. It then keeps or replaces the value depending on how
 * the dialog closes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using SELDAZO.Packages.Editors.UI.Editor;
using LanviRa.Utils;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI
{
	public abstract class ConditionalThemeClassesAbstractEditor : UITypeEditor
	{
		public abstract StyleObject GetStyleObject(ITypeDescriptorContext context);
		/// <summary>
		/// Called once for each edit, before the dialog is built. The returned names are handed to
		/// the dialog unchanged.
		/// </summary>
		protected abstract string[] GetAvailableClasses(ITypeDescriptorContext context);
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A value of any other type reaches the dialog as null. The using block disposes the
			// dialog once it has closed.
			using (ConditionalThemeClassesHTMLEditor editor = new ConditionalThemeClassesHTMLEditor(value as ConditionalThemeClasses, context, GetAvailableClasses(context)))
			{
				editor.StartPosition = FormStartPosition.CenterParent;
				// The saved position is restored before the dialog is shown. It is saved again
				// after the dialog closes, whether the user pressed OK or cancelled.
				editor.RestorePositionBeforeOpen();

				DialogResult dr = UIServices.Environment.ShowModalDialog(editor);

				editor.SavePositionAfterSave();

				if (dr == DialogResult.OK)
					value = editor.Value;
			}

			// On cancel the incoming value is returned untouched, so the property does not change.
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
