/*
 * Marks an assembly, possibly several times, with an attribute that adds no members of its own to
 * AssemblyTypeAttribute.
 */
using System;
using Artech.Common.Helpers.Assemblies;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
	{
	}
}
