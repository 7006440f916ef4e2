/*
 * Provides internal static helpers on a class deriving from ObjectHeader: one turns a runtime type
 * handle into its Type, two return fixed booleans.
 */
using System;
using System.Runtime.CompilerServices;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class WebPanelItem
        : LanviRa.Utils.ObjectHeader
    {
        /// <summary>
        /// NoInlining keeps these calls from being inlined by the JIT, so callers cannot fold away
        /// their results.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type TypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }
    }
}
