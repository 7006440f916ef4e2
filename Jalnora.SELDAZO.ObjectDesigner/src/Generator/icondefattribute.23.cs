/*
 * Defines a class-level descriptor attribute that can be applied repeatedly and is inherited,
 * exposing an internal id and image name read-only, plus two constant predicates.
 */
using System;
using System.Resources;
using Artech.Architecture.Common.Descriptors;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{	
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		public string InternalId { get { return _internalId; } }
		public string ImageName { get { return _imageName; } }

		/// <summary>
		/// Both helpers ignore all state and return a fixed result.
		/// </summary>
		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static bool AlwaysFalse() {
			return false;
		}
	}	
}
