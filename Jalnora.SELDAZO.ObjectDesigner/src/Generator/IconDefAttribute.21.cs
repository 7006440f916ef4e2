/*
 * Declares a class-level attribute that can be applied several times to one class and is inherited
 * by derived classes, building on BaseDescriptor. It exposes an internal id and an image name as
 * read-only strings read from backing fields. Two internal helpers return constant true and false,
 * and every member is kept out of inlining.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Options;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Framework.Resources;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Architecture.UI.Framework.Options;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.UIServices;
using Jalnora.Architecture.UI.Framework.WorkWith;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.UIServices;
using Jalnora.Packages.Patterns;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[System.AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	sealed public partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// Has only a getter, so callers can read the id but never set it through this property.
		/// </summary>
		public String InternalId 
        { 
			// NoInlining keeps this getter as a real call instead of being folded into callers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _internalId; }
        }

		/// <summary>
		/// Read-only like InternalId, returning the stored image name as is.
		/// </summary>
		public String ImageName 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _imageName; }
        }

		/// <summary>
		/// Always yields true and needs no instance, since it is static.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReturnsTrue()
		{
			return true;
		}

		/// <summary>
		/// Always yields false; callable only from within the same assembly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ReturnsFalse()
		{
			return false;
		}
	}
}
