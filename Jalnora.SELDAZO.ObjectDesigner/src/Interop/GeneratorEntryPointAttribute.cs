using System;
using Artech.Common.Helpers.Assemblies;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

    /// <summary>
    /// Registers a generator entry point type in the assembly
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
    {
        /// <summary>
        /// Several entry points may be registered in one assembly.
        /// </summary>
        public GeneratorEntryPointAttribute(Type type) : base(type)
        {
        }
    }

}
