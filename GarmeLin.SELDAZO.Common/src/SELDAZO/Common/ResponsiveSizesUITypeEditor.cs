/*
 * Lets a user edit a ResponsiveSizes property in a modal dialog. EditValue opens the editor with
 * the current value and a single row of child element names from GetRowCells. It takes the
 * dialog's value when the user confirms with OK. Any non-null result is returned as a
 * LanviRaResponsiveSizes holding the same widths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Artech.Common.Helpers.Structure;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace GarmeLin.SELDAZO.Common
{
	public class ResponsiveSizesUITypeEditor : UITypeEditor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The using block disposes the dialog once it closes, after its value has been read.
			using (ResponsiveSizesEditorControl editor = new ResponsiveSizesEditorControl(value as ResponsiveSizes, this.GetRowCells(context)))
			{
				editor.StartPosition = FormStartPosition.CenterParent;
				// On any result other than OK, the incoming value is kept and converted below.
				if (UIServices.Environment.ShowModalDialog(editor) == DialogResult.OK)
				{
					value = editor.Value;
				}
			}

			if (value == null)
				return value;

			// When a value is present, the result is returned in the tool's own type, copying the widths from
			// whichever value is current.
			LanviRaResponsiveSizes valueToStore = new LanviRaResponsiveSizes();
			// Clearing first makes the stored list hold exactly the copied widths and nothing
			// else.
			valueToStore.Values.Clear();
			valueToStore.Values.AddRange((value as ResponsiveSizes).Values);
			return valueToStore;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string[][] GetRowCells(ITypeDescriptorContext context)
		{
			string[][] cells = null;
			PatternInstanceElementAttributes attribute = context.Instance as PatternInstanceElementAttributes;
			cells = new string[1][];
			List<string> cellData = new List<string>();
			// Each child element adds one cell, in child order; for example, children named "A",
			// unnamed and "C" give one row of "A", "" and "C".
			foreach (PatternInstanceElement element in attribute.Element.Children)
			{
				cellData.Add(string.IsNullOrEmpty((string)element.Attributes["name"]) ? "" : (string)element.Attributes["name"]);
			}
			cells[0] = cellData.ToArray();
			return cells;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal tells the property grid to show a button that opens the dialog through
			// EditValue.
			return UITypeEditorEditStyle.Modal;
		}
	}
}
