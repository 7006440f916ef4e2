/*
 * Declares an empty marker attribute that can be applied to an assembly more than once, built on
 * AssemblyTypeAttribute.
 */
using System;
using Artech.Architecture.Language.Structures;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class GeneratorEntryPointAttribute : Jalnora.Common.Helpers.Assemblies.AssemblyTypeAttribute
    {
    }
}
