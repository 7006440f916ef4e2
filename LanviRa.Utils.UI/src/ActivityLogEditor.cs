/*
 * A property-grid type editor that draws no value preview and opens a modal dialog, plus static
 * helpers that take plain objects, cast them to IDE or WinForms types and forward one call each.
 * The helpers cover reading a context's instance, resolving an object from a property bag,
 * restoring and saving form size and position, showing a modal dialog through the environment
 * service, and disposing. A wrong argument type throws InvalidCastException.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace LanviRa.Utils.UI
{
    public class ActivityLogEditor : UITypeEditor
    {
        /// <summary>
        /// Returning false means the grid paints no small preview next to the value.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Modal makes the property grid show an ellipsis button for this property.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public ActivityLogEditor()
        {
        }

        internal static object GetContextInstance(object context)
        {
            // A null context casts to null, so reading Instance throws NullReferenceException.
            return ((ITypeDescriptorContext)context).Instance;
        }

        internal static object GetObjectFromProperties(object properties)
        {
            return ResolverHelper.GetObject((IPropertyBag)properties);
        }

        internal static void RestoreFormSettings(object settings, object form)
        {
            ((FormSizeAndPositionSettings)settings).Restore((Form)form);
        }

        internal static object GetEnvironment()
        {
            return UIServices.Environment;
        }

        internal static DialogResult ShowModalDialog(object environment, object form)
        {
            // Returns whatever result the environment service reports for the dialog.
            return ((IEnvironmentService)environment).ShowModalDialog((Form)form);
        }

        internal static void SaveFormSettings(object settings, object form)
        {
            ((FormSizeAndPositionSettings)settings).Save((Form)form);
        }

        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
