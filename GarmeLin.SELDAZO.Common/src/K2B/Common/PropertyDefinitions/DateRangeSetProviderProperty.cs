/*
 * Shares a single DateRangeSetProviderProperty of this subtype, created once, with all behavior
 * taken from the base definition.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;

namespace GarmeLin.K2B.Common.PropertyDefinitions
{
	public class DateRangeSetProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.DateRangeSetProviderProperty
	{
		private static readonly DateRangeSetProviderProperty instance;

		static DateRangeSetProviderProperty()
		{
			instance = new DateRangeSetProviderProperty();
		}

		/// <summary>
		/// Hides the base Instance, so code that names the base type gets the base member instead.
		/// </summary>
		public new static DateRangeSetProviderProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
