using System.Diagnostics.CodeAnalysis;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property to display Step value in Numeric Controls.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericControlTypeStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeStepProperty
	{
		/// <summary>
		/// Each instance owns a resolver that finds the bound object through the shared numeric
		/// helper.
		/// </summary>
		public NumericControlTypeStepProperty()
		    : base(new NumericControlTypeStepResolver())
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="NumericControlTypeStepProperty"/> instance.
		/// </summary>
		public new static NumericControlTypeStepProperty Instance { get; } = new NumericControlTypeStepProperty();
	}

	/// <summary>
	/// Only overrides how the bound object is found; deriving the step value stays in the base
	/// resolver shared by min and max.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class NumericControlTypeStepResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeStepResolver
	{
		/// <summary>
		/// <see cref="Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NumericControlTypeResolver.GetTypedObject"/>
		/// </summary>
		protected override KBObject GetTypedObject(IPropertyBag properties)
		{
			return NumericControlTypePropertiesHelper.GetTypedObject(properties);
		}
	}
}
