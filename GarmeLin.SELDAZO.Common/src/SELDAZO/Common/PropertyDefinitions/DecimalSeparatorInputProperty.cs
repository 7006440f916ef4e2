using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the DecimalSeparatorInput entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DecimalSeparatorInputProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DecimalSeparatorInputProperty
	{
		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain this property, which
		/// gives one shared definition per process.
		/// </summary>
		DecimalSeparatorInputProperty()
		{
		}

		/// <summary>
		/// Gets the one and only <see cref="DecimalSeparatorInputProperty"/> instance.
		/// </summary>
		public new static DecimalSeparatorInputProperty Instance { get; } = new DecimalSeparatorInputProperty();
	}
}
