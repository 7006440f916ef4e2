using System;
using Jalnora.Common.Helpers.Assemblies;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Describes a entry point in an external assembly, for a concrete generator.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
	{}
}
