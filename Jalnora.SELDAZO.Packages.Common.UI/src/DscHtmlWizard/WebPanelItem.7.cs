/*
 * Adds three internal static helpers to WebPanelItem, each marked so the JIT never inlines it: one
 * turns a runtime type handle into its Type, and the others return fixed true and false.
 */
using System;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class WebPanelItem : ObjectHeader
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            // Hands the handle straight to the framework call, so any error or result for a
            // default handle comes from Type.GetTypeFromHandle.
            return Type.GetTypeFromHandle(handle);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnTrue()
        {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
