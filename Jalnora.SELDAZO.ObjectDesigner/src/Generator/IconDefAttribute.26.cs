/*
 * Exposes an icon definition's id and image name as read-only properties on a class attribute that
 * may be repeated and inherited, plus two static checks returning fixed values.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Descriptors;


namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId
		{
			// NoInlining keeps each getter a separate call rather than folding it into callers.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalId; }
		}

		public string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _imageName; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsEnabled()
		{
			// Always true, the constant opposite of IsDisabled.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDisabled()
		{
			return false;
		}
	}
}
