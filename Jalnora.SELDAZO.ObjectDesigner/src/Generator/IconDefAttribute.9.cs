/*
 * Defines an attribute, repeatable on a class and inherited by subclasses, that exposes an
 * internal id and image name as read-only values.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using System;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited=true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
	{
        public string InternalId { get { return _internalId; } }
        public string ImageName { get { return _imageName; } }
        /// <summary>
        /// Returns a constant true; IsDisabled below always returns false.
        /// </summary>
        internal static bool IsEnabled()
		{
		    return true;
		}
        internal static bool IsDisabled()
		{
		    return false;
		}
    }
}
