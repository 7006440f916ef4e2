/*
 * Defines the calendar's default content view property, whose choices and default depend on which
 * of the Day, Week, WorkWeek and Month view flags are enabled. The values resolver offers only the
 * enabled views and converts between enum values and their names. The default resolver picks the
 * first enabled view in a fixed priority order, reports no default when none is enabled, and lists
 * the four flags as its dependencies.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.EditorClient.Controls;
using Jalnora.SELDAZO.Common.PropertyDescriptorEditors;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class DefaultContentViewProperty : Property<ContentViewOptions>
	{
		/// <summary>
		/// Sets the shared Instance when the type is first used.
		/// </summary>
		static DefaultContentViewProperty()
		{
			Instance = new DefaultContentViewProperty();
		}
		
		private class LocalValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				var val = (ContentViewOptions)value;
				return val.ToString();
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// Matches the name against each enum member's ToString, so First throws when no
				// member has that name.
				return Enum.GetValues(typeof(ContentViewOptions)).OfType<ContentViewOptions>().First(v => v.ToString() == name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Enabled views are yielded in Day, Week, WorkWeek, Month order, and the list is
				// empty when all four flags are off.
				if(properties.GetPropertyValue<bool>("DayViewEnabled"))
				{
                    yield return new ValuesItem(ContentViewOptions.Day, ContentViewOptions.Day.ToString());
				}
				if (properties.GetPropertyValue<bool>("WeekViewEnabled"))
				{
                    yield return new ValuesItem(ContentViewOptions.Week, ContentViewOptions.Week.ToString());
				}
				if (properties.GetPropertyValue<bool>("WorkWeekViewEnabled"))
				{
					yield return new ValuesItem(ContentViewOptions.WorkWeek, ContentViewOptions.WorkWeek.ToString());
				}
				if (properties.GetPropertyValue<bool>("MonthViewEnabled"))
				{
                    yield return new ValuesItem(ContentViewOptions.Month, ContentViewOptions.Month.ToString());
				}
			}
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The priority differs from the list order, since Week wins over the others; with
				// only Day and Month enabled, Day is chosen.
				if (properties.GetPropertyValue<bool>("WeekViewEnabled"))
				{
					value = ContentViewOptions.Week;
				}
				else if (properties.GetPropertyValue<bool>("WorkWeekViewEnabled"))
				{
					value = ContentViewOptions.WorkWeek;
				}
				else if (properties.GetPropertyValue<bool>("DayViewEnabled"))
				{
					value = ContentViewOptions.Day;
				}
				else if (properties.GetPropertyValue<bool>("MonthViewEnabled"))
				{
					value = ContentViewOptions.Month;
				}
				else
				{
					value = null;
				}
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new[] { "DayViewEnabled", "WeekViewEnabled", "WorkWeekViewEnabled", "MonthViewEnabled"};
			}
		}
	}
}
