/*
 * Declares a sealed attribute for classes that can be applied more than once per class and carries
 * over to subclasses, exposing two read-only string values through getters.
 */
using System;

using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// NoInlining makes each getter run as a real method call, so the JIT never inlines the
		/// field read into the caller.
		/// </summary>
		public string InternalId { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _internalId; } }
		public string ImageName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _imageName; } }
	}
}
