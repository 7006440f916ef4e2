/*
 * Supplies small static helpers: one turns a runtime type handle into its Type, and two return
 * fixed booleans, with NoInlining keeping each as a real call instead of letting the JIT fold it
 * into callers.
 */
using System;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class WebPanelItem : LanviRa.Utils.ObjectHeader
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type TypeFromHandle(RuntimeTypeHandle handle)
		{
			// Type.GetTypeFromHandle returns null when given a default, empty handle.
			return Type.GetTypeFromHandle(handle);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		internal static bool AlwaysTrue()
		{
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
