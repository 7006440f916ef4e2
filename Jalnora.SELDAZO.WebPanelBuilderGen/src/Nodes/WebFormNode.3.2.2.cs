/*
 * Static shims that cast untyped arguments to their real types and forward each to a single call.
 * They reach the GeneXus WebForm helpers for error viewers, tables, buttons and table ends,
 * WebFormHelper for sections and contextual help, WebPanelDesignerSettings for the confirm button
 * captions and classes, a message resource, an IWebFormGenerator and string.Contains. A wrong
 * argument type throws InvalidCastException at the cast, while a null passes through a reference
 * cast unchanged.
 */
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode : IWebFormGenerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ErrorViewer(object a, object b)
        {
            return Genexus.Common.Helpers.WebForm.ErrorViewer((string)a, (string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginTable(object a, object b)
        {
            return Genexus.Common.Helpers.WebForm.BeginTable((string)a, (string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginSection(object a, object b)
        {
            return WebFormHelper.BeginSection((string)a, (string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginSection()
        {
            return WebFormHelper.BeginSection();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConfirmOKClass(object a)
        {
            // ConfirmOKClass, ConfirmOK, ConfirmCancelClass and ConfirmCancel each read one
            // property from the same settings object, so the argument must be a
            // WebPanelDesignerSettings and not a node or property bag.
            return ((WebPanelDesignerSettings)a).ConfirmOKClass;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConfirmOK(object a)
        {
            return ((WebPanelDesignerSettings)a).ConfirmOK;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Button(object a, object b, object c, object d)
        {
            return Genexus.Common.Helpers.WebForm.Button((string)a, (string)b, (string)c, (string)d);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConfirmCancelClass(object a)
        {
            return ((WebPanelDesignerSettings)a).ConfirmCancelClass;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConfirmCancel(object a)
        {
            return ((WebPanelDesignerSettings)a).ConfirmCancel;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EndSection()
        {
            return WebFormHelper.EndSection();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EndTable()
        {
            return Genexus.Common.Helpers.WebForm.EndTable();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object PELRETECLayoutNotContainK2BSection_AllGridContainer()
        {
            // Reads a static message resource; it takes no input and returns the text boxed as
            // object.
            return Messages.PELRETECLayoutNotContainK2BSection_AllGridContainer;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebForm(object a, object b)
        {
            // Dispatches through the interface, so the first argument can be any
            // IWebFormGenerator, including another node; the second must be a WebFormPart.
            return ((IWebFormGenerator)a).GetWebForm((WebFormPart)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ContextualHelpUserControl(object a, object b)
        {
            return WebFormHelper.ContextualHelpUserControl((string)a, (string)b);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool Contains(object a, object b)
        {
            // Ordinal, case-sensitive substring test on the first argument; a null first argument
            // throws NullReferenceException and a null second one throws ArgumentNullException.
            return ((string)a).Contains((string)b);
        }
    }
}
