using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed partial class ChildDefinitionAttribute : BaseDescriptor
	{
		/// <summary>
		/// Gets a value indicating whether this child is optional.
		/// </summary>
		public bool Optional
		{
			get { return this._Optional; }
		}

		/// <summary>
		/// Gets a value indicating whether multiple ocurrences of this child are allowed.
		/// </summary>
		public bool Multiple
		{
			get { return this._Multiple; }
		}

		/// <summary>
		/// Gets or sets which 'Category' this child would be grouped into in the GeneratorPattern Tree 
		/// </summary>
		public string Category
		{
			get { return this._Category; }
			set { this._Category = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this Composition should be automatically added 
		/// when the parent pattern is created.
		/// </summary>
		public bool IncludeInDefault
		{
			get { return this._IncludeInDefault; }
			set { this._IncludeInDefault = value; }
		}
	}
}
