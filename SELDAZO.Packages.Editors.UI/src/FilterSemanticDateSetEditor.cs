/*
 * Modal property-grid editor for FilterSemanticDateSet values. EditValue reads the model's default
 * semantic date range sets through GetDefaultRangeSets and passes them, with the current value, to
 * FilterSemanticDateSetEditorControl. Only an OK result replaces the value.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using SELDAZO.Packages.Editors.UI.Editor;
using Artech.Packages.Patterns.Objects;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI
{
	public class FilterSemanticDateSetEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// If the incoming value is not a FilterSemanticDateSet, the dialog receives null and
			// starts from an empty set.
			using (FilterSemanticDateSetEditorControl editor = new FilterSemanticDateSetEditorControl(value as FilterSemanticDateSet, context, GetDefaultRangeSets(context)))
			{
              editor.StartPosition = FormStartPosition.CenterParent;

              DialogResult dr = UIServices.Environment.ShowModalDialog(editor);
              // Only OK takes the dialog's Value. Cancel returns the original object.
              if (dr  == DialogResult.OK)
					value = editor.Value;
			}

			return value;
		}

		/// <summary>
		/// No small preview is painted beside the value in the grid.
		/// </summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Subclasses may override this to supply the range sets from another source.
		/// </summary>
		protected virtual DefaultSemanticDateRangeSetCollection GetDefaultRangeSets(ITypeDescriptorContext context)
		{
			// The model is reached through the pattern element being edited, as in the other
			// editors here.
			KBModel model = (context.Instance as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings ks = SELDAZOGeneralSettings.Get(model);

			// The collection is read from the general settings by property name.
			return ks.GetPropertyValue<DefaultSemanticDateRangeSetCollection>("DefaultSemanticDateRanges");
		}
	}
}
