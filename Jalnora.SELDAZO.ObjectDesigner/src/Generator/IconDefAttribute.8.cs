/*
 * Exposes an internal id and image name as read-only properties of a descriptor attribute that a
 * class may carry several times and pass on to subclasses.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]

    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// NoInlining keeps this getter, and the next one, a real call instead of an inlined field
        /// read.
        /// </summary>
        public string InternalId { [MethodImpl(MethodImplOptions.NoInlining)] get { return _internalId; } }
        public string ImageName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _imageName; } }
    }
}
