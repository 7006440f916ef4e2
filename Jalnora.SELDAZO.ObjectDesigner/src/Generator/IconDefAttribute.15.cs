/*
 * Exposes two read-only identifiers on an icon-definition attribute that can be placed several
 * times on one class and is inherited by subclasses.
 */
using System;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId
		{
			// NoInlining keeps each getter a real method call, so it still appears in stack traces
			// and profiler output.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _internalId; }
		}
		public string ImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _imageName; }
		}
	}
}
