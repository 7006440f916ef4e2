/*
 * Read-only attribute for classes that pairs an internal id with an image name; a class may carry
 * several, and subclasses inherit them.
 */
using System;
using Jalnora.Architecture.Common.Services;
using System.Diagnostics;
using Jalnora.Genexus.Common.Resources;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {

        /// <summary>
        /// Getter only, so callers cannot change the id through this property.
        /// </summary>
        public string InternalId
        {
            get { return _internalId; }
        }

        /// <summary>
        /// Returns the backing field as it stands.
        /// </summary>
        public string ImageName
        {
            get { return _imageName; }
        }
    }
}
