/*
 * Ties the data provider item values property to the local resolver, which derives the data type
 * from the parent pattern element.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	/// <summary>
	/// Represents a <see cref="string"/> property for the ControlInfo DataProviderItemValues entity.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class DataProviderItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty
	{
		/// <summary>
		/// Each construction creates its own resolver instance.
		/// </summary>
		public DataProviderItemValuesProperty() :
			base(new DataProviderItemValuesResolver())
		{
		}

		/// <summary>
		/// Hides the inherited Instance, so code that reaches Instance through the base type gets
		/// the base object.
		/// </summary>
		public new static DataProviderItemValuesProperty Instance { get; } = new DataProviderItemValuesProperty();
	}
}
