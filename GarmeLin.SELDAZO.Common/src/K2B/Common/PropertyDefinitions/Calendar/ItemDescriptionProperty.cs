/*
 * Holds one ItemDescriptionProperty of this subtype for shared use; the same-named calendar base
 * class supplies all property behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Genexus.Common.Services;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.K2B.Common.PropertyDefinitions.Calendar
{
	public class ItemDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDescriptionProperty
	{
		/// <summary>
		/// The field is readonly, so the static constructor makes the only assignment and every
		/// read returns the same object.
		/// </summary>
		private static readonly ItemDescriptionProperty instance;

		static ItemDescriptionProperty()
		{
			instance = new ItemDescriptionProperty();
		}

		public new static ItemDescriptionProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
