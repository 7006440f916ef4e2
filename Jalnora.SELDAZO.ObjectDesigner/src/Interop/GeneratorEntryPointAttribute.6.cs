using System;
using Artech.Common.Helpers.Assemblies;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Specifies the Entry Point class for KB Designer Generator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
    {

    }
}
