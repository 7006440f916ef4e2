/*
 * Declares an empty, repeatable assembly-level attribute derived from AssemblyTypeAttribute, so
 * every member it has comes from that base.
 */
using System;
using Artech.Common.Helpers.Assemblies;
using Artech.Architecture.Common.Items;
using Artech.Genexus.Common.Collections;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = true, AllowMultiple = true)]
    public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
    {
    }
}
