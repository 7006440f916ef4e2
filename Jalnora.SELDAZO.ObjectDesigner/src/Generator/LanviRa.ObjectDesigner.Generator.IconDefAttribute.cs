/*
 * Declares a class-level descriptor attribute, repeatable on one class and inherited by
 * subclasses, that exposes an identifier and an image name as read-only values, plus two constant
 * boolean helpers.
 */
#pragma warning disable
using System;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Language;
using Artech.Genexus.Common.Core;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.UI.Docking;
using Artech.Architecture.UI.Framework.UI.Toolbars;
using Artech.Udm.Framework;
using Gx = Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UI;
using Artech.Common.Helpers;
namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited=true)]
	public sealed partial class IconDefAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor
	{
		#region Properties
		/// <summary>
		/// There is no setter, so the value can only be assigned from within the class.
		/// </summary>
		public string InternalId
		{
			// NoInlining stops the JIT from inlining this getter, so it remains a real call.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _internalId;
			}
		}
		public string ImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _imageName;			}
		}
		/// <summary>
		/// Returns a constant true; NoInlining keeps the JIT from folding the constant into
		/// callers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			return true;
		}
		/// <summary>
		/// Returns a constant false, also kept as an out-of-line call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}
		#endregion
	}
}
