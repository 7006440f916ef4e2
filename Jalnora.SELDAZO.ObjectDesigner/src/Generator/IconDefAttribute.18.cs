/*
 * Exposes an icon definition's internal id and image name as read-only properties on a class-level
 * descriptor attribute that one class may carry several times and that subclasses inherit.
 */
using System;
using System.Diagnostics;

using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    [DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor 
    {
        public string InternalId
        {
            // NoInlining keeps the getter as a separate call that the JIT never folds into its
            // callers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _internalId; }
        }

        public string ImageName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _imageName; }
        }
    }
}
