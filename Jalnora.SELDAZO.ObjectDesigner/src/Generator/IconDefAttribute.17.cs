/*
 * Exposes read-only access to an id and an image name on a descriptor attribute that a class may
 * carry several times and that subclasses inherit.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Diagnostics = System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        public string InternalId
        {
            // The debugger steps over this getter instead of into it.
            [Diagnostics.DebuggerStepThrough]
            get { return _internalId; }
        }
        public string ImageName
        {
            // The same step-over attribute keeps stepping through callers of ImageName
            // uninterrupted.
            [Diagnostics.DebuggerStepThrough]
            get { return _imageName; }
        }
    }
}
