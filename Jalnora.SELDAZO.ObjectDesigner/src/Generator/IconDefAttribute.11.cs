/*
 * Read-only class attribute for icon definitions that can be stacked on one class and is inherited
 * by subclasses; it exposes its stored id and image name.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Descriptors;


namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
	{ 
		public string InternalId
		{
			// NoInlining keeps each getter a real call, so the JIT never folds it into callers.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._internalId;
			}
		}

		public string ImageName
		{ 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._imageName;
			}
		}

		/// <summary>
		/// Constant helpers; NoInlining stops the JIT replacing their calls with the literal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
    	internal static bool AlwaysTrue() {
    		return true;
    	}

    	[MethodImpl(MethodImplOptions.NoInlining)]
    	internal static bool AlwaysFalse() {
    		return false;
    	}
    }
}
