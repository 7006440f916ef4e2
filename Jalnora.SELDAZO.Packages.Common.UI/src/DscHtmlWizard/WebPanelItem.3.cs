/*
 * Supplies three static helpers that the JIT is kept from inlining: one turns a runtime type
 * handle into its Type, and the other two return fixed booleans.
 */
using System;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class WebPanelItem : ObjectHeader
	{
		/// <summary>
		/// NoInlining keeps every call to these helpers a real method call, so the caller never has
		/// the returned value folded into its own code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type ResolveType(RuntimeTypeHandle handle)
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
