/*
 * Declares an assembly-level attribute that may appear several times per assembly and adds no
 * members to its AssemblyTypeAttribute base.
 */
using System;
using Jalnora.Common.Helpers.Assemblies;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
    {
    }
}
