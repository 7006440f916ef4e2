/*
 * Defines a class-level attribute that may be applied several times and is inherited by
 * subclasses; it exposes two read-only strings and two static helpers that return fixed booleans.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Helpers;
using System;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// Both properties lack setters, so callers can read these values but only code inside the
		/// class can change them.
		/// </summary>
		public string InternalId { get { return _internalId; } }
		public string ImageName { get { return _imageName; } }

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
