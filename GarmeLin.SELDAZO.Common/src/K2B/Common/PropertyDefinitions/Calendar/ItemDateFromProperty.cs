/*
 * Provides a single shared ItemDateFromProperty of this subtype, created once, and adds nothing
 * beyond the inherited calendar property behavior.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.K2B.Common.PropertyDefinitions.Calendar
{
	public class ItemDateFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateFromProperty
	{
		private static readonly ItemDateFromProperty instance;

		static ItemDateFromProperty()
		{
			// The runtime runs a static constructor once, before the first static member access or
			// instance creation, so Instance is never read while null.
			instance = new ItemDateFromProperty();
		}

		public new static ItemDateFromProperty Instance
		{
			get
			{
				return instance;
			}
		}
	}
}
