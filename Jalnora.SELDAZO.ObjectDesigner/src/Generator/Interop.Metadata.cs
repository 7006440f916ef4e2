/*
 * Exposes read-only InternalId and ImageName values on a class attribute that can be applied more
 * than once and is inherited by derived classes.
 */
using System;

using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId
		{
			get { return _internalId; }
		}

		public string ImageName
		{
			get { return _imageName; }
		}
	}
}
