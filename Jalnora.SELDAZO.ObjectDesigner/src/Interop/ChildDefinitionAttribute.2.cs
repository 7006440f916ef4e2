/*
 * Class-level attribute that can be applied several times to a class and is not inherited by
 * subclasses; it records whether a child is optional or multiple, its category, and whether it is
 * included by default.
 */
using System;
using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=false)]
	public sealed class ChildDefinitionAttribute: BaseDescriptor
	{
		bool optional;
		bool multiple;
		string category;
		bool includeInDefault;
		public bool Optional { get { return optional; } }
		public bool Multiple { get { return multiple; } }
		public string Category { get { return category; } set { category = value; } }
		public bool IncludeInDefault { get { return includeInDefault; } set { includeInDefault = value; } }
	}
}
