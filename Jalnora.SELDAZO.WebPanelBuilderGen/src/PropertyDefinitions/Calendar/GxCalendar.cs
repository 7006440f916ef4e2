/*
 * Three generator-specific subclasses of the shared calendar item property definitions add no
 * behaviour of their own. Each static constructor stores a new instance of its own class in
 * Instance, which CalendarNode reads through these class names.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class ItemDescriptionProperty : Common.PropertyDefinitions.Calendar.ItemDescriptionProperty
	{
		#region Static
		static ItemDescriptionProperty()
		{
			// This runs once, before the first use of the type.
			ItemDescriptionProperty.Instance = new ItemDescriptionProperty();
		}
		#endregion
	}

	internal class ItemDateFromProperty : Common.PropertyDefinitions.Calendar.ItemDateFromProperty
	{
		#region Static
		static ItemDateFromProperty()
		{
			ItemDateFromProperty.Instance = new ItemDateFromProperty();
		}
		#endregion
	}

	internal class ItemDateToProperty : Common.PropertyDefinitions.Calendar.ItemDateToProperty
	{
		#region Static
		static ItemDateToProperty()
		{
			ItemDateToProperty.Instance = new ItemDateToProperty();
		}
		#endregion
	}
}
