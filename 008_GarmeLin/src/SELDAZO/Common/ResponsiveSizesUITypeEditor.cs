using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Library.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using GarmeLin.WorkWithDevices.Custom;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;

namespace GarmeLin.SELDAZO.Common
{
	public class ResponsiveSizesUITypeEditor : UITypeEditor
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The editor receives a single row of cell labels, one per child element of the edited
			// element, in child order.
			using (ResponsiveSizesEditorControl editor = new ResponsiveSizesEditorControl(value as ResponsiveSizes, this.GetRowCells(context)))
			{
				editor.StartPosition = FormStartPosition.CenterParent;
				// On cancel or any non-OK result the incoming value is kept and still converted
				// below.
				if (UIServices.Environment.ShowModalDialog(editor) == DialogResult.OK)
				{
					value = editor.Value;
				}
			}

			// The result is always returned in the tool's own type, copying the widths from
			// whichever value is current.
			LanviRaResponsiveSizes valueToStore = new LanviRaResponsiveSizes();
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
			foreach (PatternInstanceElement element in attribute.Element.Children)
			{
				// Children with a missing or empty name get an empty label so the row keeps one
				// entry per child.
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
			// Modal makes the property grid show an ellipsis button that opens the dialog.
			return UITypeEditorEditStyle.Modal;
		}
	}
}
