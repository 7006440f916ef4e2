/*
 * Gives ResponsiveSizes values a modal editor in a property grid. Subclasses supply the row cells
 * for each context through GetRowCells. EditValue passes those cells and the current value to a
 * ResponsiveSizesEditorControl, shows it centered over its parent, and keeps the edit only when
 * the dialog returns OK.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.Common.Types
{
   public abstract class ResponsiveSizesTypeEditor : UITypeEditor
   {
      public abstract string[][] GetRowCells(System.ComponentModel.ITypeDescriptorContext context);

      public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
      {
         return UITypeEditorEditStyle.Modal;
      }

      public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
      {
         // The using block disposes the dialog when it exits, whatever the dialog result.
         using (ResponsiveSizesEditorControl custom = new ResponsiveSizesEditorControl(value as ResponsiveSizes, GetRowCells(context)))
         {
            custom.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            if (UIServices.Environment.ShowModalDialog(custom) == System.Windows.Forms.DialogResult.OK)
            {
               return custom.Value;
            }
         }
         // Any result other than OK returns the input unchanged, or null if the input was not a
         // ResponsiveSizes.
         return value as ResponsiveSizes;
      }
   }
}
