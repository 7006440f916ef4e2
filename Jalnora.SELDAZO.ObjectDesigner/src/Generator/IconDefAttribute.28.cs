/*
 * Gives read-only access to an icon definition's internal id and image name; one class may carry
 * several of these attributes, and subclasses inherit them.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Helpers.Resources;
using Jalnora.SELDAZO.Common;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// No setter, so callers cannot reassign the id through this property.
        /// </summary>
        public string InternalId { get { return _internalId; } }
        public string ImageName { get { return _imageName; } }
    }
}
