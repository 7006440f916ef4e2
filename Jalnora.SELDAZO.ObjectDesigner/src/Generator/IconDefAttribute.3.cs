/*
 * Exposes read-only access to an icon definition attribute's internal id and image name; the
 * attribute can be applied several times to one class and is inherited by subclasses.
 */
using System;
using System.Diagnostics;
using Jalnora.Architecture.Common.Descriptors;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, Inherited=true, AllowMultiple=true)]
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// Gets the internal id of the IconDefAttribute.
		/// </summary>
		public string InternalId
		{
			// NoInlining keeps each getter call a real method call.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalId; }
		}

		/// <summary>
		/// Read-only, with no setter here.
		/// </summary>
		public string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {return _imageName;}
		}
	}
}
