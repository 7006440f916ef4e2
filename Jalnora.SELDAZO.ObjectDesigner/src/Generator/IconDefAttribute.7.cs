/*
 * Exposes read-only identifier and image-name values on a class attribute that can be applied
 * several times and is inherited, plus two static availability checks.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.DataTypes;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=true)]
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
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

		/// <summary>
		/// The result is constant, so the attribute is reported as available unconditionally.
		/// </summary>
		internal static bool IsAvailable()
		{
			return true;
		}

		/// <summary>
		/// Also constant, so the attribute is never reported as disabled.
		/// </summary>
		internal static bool IsDisabled()
		{
			return false;
		}
	}
}
