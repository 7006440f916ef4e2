/*
 * Describes one allowed kind of child through a class-level descriptor attribute that may appear
 * several times on a class and is not inherited by subclasses. Each use records whether the child
 * is optional, whether several may occur, its category and whether it is included by default.
 * Optional and Multiple are read-only, while Category and IncludeInDefault have setters, so they
 * can be given as named arguments where the attribute is applied.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed partial class ChildDefinitionAttribute : BaseDescriptor
    {
        /// <summary>
        /// With no setter, this value cannot be given as a named argument when the attribute is
        /// applied.
        /// </summary>
        public bool Optional
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _optional; }
        }
        public bool Multiple
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _multiple; }
        }
        /// <summary>
        /// Settable, so it can be written as Category = "..." in the attribute usage.
        /// </summary>
        public string Category
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _category; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _category = value; }
        }
        public bool IncludeInDefault
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _includeInDefault; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _includeInDefault = value; }
        }
    }
}
