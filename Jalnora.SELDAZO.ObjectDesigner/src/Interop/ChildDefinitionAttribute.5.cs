using System;


using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Objects;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Specifies that a class defines a child.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed partial class ChildDefinitionAttribute : BaseDescriptor
	{
		#region Properties

		/// <summary>
		/// Specifies whether the part may be omitted for some type.
		/// </summary>
		public bool Optional { get { return _optional; } }

		/// <summary>
		/// Specifies whether more than one instance of the part may exist for some type.
		/// </summary>
		public bool Multiple { get { return _multiple; } }

		/// <summary>
		/// Category
		/// </summary>
		public string Category { get { return _category; } set { _category = value; } }

		/// <summary>
		/// Unlike Optional and Multiple, Category and IncludeInDefault can be set after
		/// construction, for example as named arguments when the attribute is applied.
		/// </summary>
		public bool IncludeInDefault { get { return _includeInDefault; } set { _includeInDefault = value; } }

		#endregion
	}
}
