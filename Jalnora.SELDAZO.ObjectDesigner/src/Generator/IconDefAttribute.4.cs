/*
 * Read-only properties expose the internal id and image name of a class attribute that may be
 * applied several times to one class and is inherited by subclasses.
 */
using System;
using System.Diagnostics;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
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
