/*
 * Declares two custom attributes. One applies to assemblies, may be repeated, and adds nothing to
 * AssemblyTypeAttribute. The other applies to classes, derives from BaseDescriptor, and carries
 * four settable flags and a category.
 */
using System;
using Artech.Common.Helpers.Assemblies;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Context;
using Jalnora.SELDAZO.ObjectDesigner.UserControls;
using Jalnora.SELDAZO.FormDesigner.Managers;
using Artech.Common.Context;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.Reflection;
using Artech.Architecture.Common;
using Artech.Architecture.BL.AppLogger;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.FormDesigner;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Restricted to assemblies, and AllowMultiple lets one assembly carry several instances.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class GeneratorEntryPointAttribute : AssemblyTypeAttribute
	{
	}

	/// <summary>
	/// Inherited = false means a derived class does not pick this up from its base and must declare
	/// its own. Several instances may sit on one class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	public sealed class ChildDefinitionAttribute : BaseDescriptor
	{
		/// <summary>
		/// Settable as named arguments in attribute usage.
		/// </summary>
		public bool Optional { get; set; }
		public bool Multiple { get; set; }
		/// <summary>
		/// Null when a usage does not set Category.
		/// </summary>
		public string Category { get; set; }
		public bool IncludeInDefault { get; set; }
	}
}
