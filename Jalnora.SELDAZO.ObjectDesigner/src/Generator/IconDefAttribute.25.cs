/*
 * Declares a class attribute that can be applied several times per class and is inherited by
 * subclasses, exposing an internal id and image name read-only.
 */
using System;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[global::System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId => _internalId;
		public string ImageName => _imageName;
	}
}
