/*
 * Provides a single shared ItemDateToProperty of this subtype; the static constructor builds it
 * once and all other behavior is inherited.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.K2B.Common.PropertyDefinitions.Calendar
{
	public class ItemDateToProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateToProperty
	{
		private static readonly ItemDateToProperty instance;

		static ItemDateToProperty()
		{
			instance = new ItemDateToProperty();
		}

		/// <summary>
		/// Hides the base Instance, so callers get this object only when they name this type.
		/// </summary>
		public new static ItemDateToProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
