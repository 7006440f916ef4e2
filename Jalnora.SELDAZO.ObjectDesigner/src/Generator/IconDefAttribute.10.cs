/*
 * Part of a sealed attribute that can be applied several times to a class and is inherited by
 * subclasses; it exposes a read-only identifier and image name, plus static helpers that return
 * fixed booleans.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Language;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Icons;
using Jalnora.Common.Framework.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : BaseDescriptor
    {
        /// <summary>
        /// Has only a getter, so the stored identifier cannot be reassigned through this property.
        /// </summary>
        public string InternalId
        {
            // NoInlining keeps this accessor a separate method call at run time instead of merging
            // it into the caller.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _internalId; }
        }
        public string ImageName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _imageName; }
        }

        /// <summary>
        /// Because of NoInlining, callers cannot fold this constant result into their own code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnsTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnsFalse()
        {
            return false;
        }
    }
}
