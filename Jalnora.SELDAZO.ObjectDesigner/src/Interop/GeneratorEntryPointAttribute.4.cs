/*
 * Assembly-level marker attribute, repeatable per assembly, that adds nothing to its
 * AssemblyTypeAttribute base.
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
