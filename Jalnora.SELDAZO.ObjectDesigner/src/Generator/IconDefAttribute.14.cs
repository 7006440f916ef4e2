/*
 * Exposes, as read-only properties, the internal id and image name of an icon definition
 * attribute, which can be placed several times on one class and is inherited by its subclasses.
 */
using System;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// Returns the stored id unchanged, with no null or empty check.
		/// </summary>
		public string InternalId
		{
			get
			{
				return _internalId;
			}
		}
		public string ImageName
		{
			get
			{
				return _imageName;
			}
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
