/*
 * Keeps a single shared ItemIdProperty of this subtype, created once, while the calendar base
 * class defines the property itself.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.K2B.Common.PropertyDefinitions.Calendar
{
	public class ItemIdProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemIdProperty
	{
		private static readonly ItemIdProperty instance;

		static ItemIdProperty()
		{
			instance = new ItemIdProperty();
		}

		/// <summary>
		/// Hides the inherited Instance, so code that names the base type does not get this object.
		/// </summary>
		public new static ItemIdProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
