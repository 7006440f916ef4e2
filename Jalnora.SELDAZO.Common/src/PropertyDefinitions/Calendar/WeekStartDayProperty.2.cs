/*
 * A property typed WeekStartDay_Values whose static constructor sets Instance. Its nested resolver
 * makes visibility follow the value of WeekViewEnabledProperty.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class WeekStartDayProperty : Property<WeekStartDay_Values>
	{
		static WeekStartDayProperty()
		{
			Instance = new WeekStartDayProperty();
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return new[] { "WeekViewEnabled" };
			}

			/// <summary>
			/// Visible exactly when WeekViewEnabled reads true in this bag, the one key
			/// GetDependencies reports.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return WeekViewEnabledProperty.Instance.GetValue(properties);
			}
		}
	}
}
