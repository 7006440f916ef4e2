/*
 * Exposes one shared DataProviderItemValuesProperty of this subtype, created once by the static
 * constructor, while the base class supplies the property behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class DataProviderItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty
	{
		private static readonly DataProviderItemValuesProperty instance;

		static DataProviderItemValuesProperty()
		{
			instance = new DataProviderItemValuesProperty();
		}

		/// <summary>
		/// The new modifier hides the base Instance, so only code that names this type gets this
		/// object.
		/// </summary>
		public new static DataProviderItemValuesProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
