/*
 * Read-only accessors for an icon descriptor's internal id and image name; the attribute can be
 * placed several times on one class and is inherited by subclasses.
 */
using System;
using System.Diagnostics;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Images;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId => _internalId;

		public string ImageName => _imageName;
	}
}
