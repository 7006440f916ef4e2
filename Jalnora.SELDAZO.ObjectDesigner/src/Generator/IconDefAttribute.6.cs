/*
 * Read-only accessors for an attribute that can be applied many times per class and is inherited
 * by subclasses, exposing its internal id and image name, plus two static helpers returning
 * constants.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Descriptors;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true), DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]

	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId
		{
			// NoInlining keeps this getter a real call rather than folded into callers.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _internalId;
			}
		}

		public string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _imageName;
			}
		}
		/// <summary>
		/// NoInlining stops the JIT from replacing calls with the constant result.
		/// </summary>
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
