/*
 * Declares calendar property definitions: a read-only flag, four flags that enable the day, week,
 * work-week and month views, a week start day, and a default content view. Each class assigns its
 * Instance in a static constructor. Nested resolvers read the view flags from an IPropertyBag by
 * each flag property's Name. The week start day depends on the week flag, and the default content
 * view's choices and fallback value follow whichever views are enabled.
 */
using Artech.Common.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Forms;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class ReadonlyProperty : Property<bool>
	{
		static ReadonlyProperty()
		{
			Instance = new ReadonlyProperty();
		}
	}

	public class DayViewEnabledProperty : Property<bool>
	{
		static DayViewEnabledProperty()
		{
			Instance = new DayViewEnabledProperty();
		}
	}

	public class WeekViewEnabledProperty : Property<bool>
	{
		static WeekViewEnabledProperty()
		{
			Instance = new WeekViewEnabledProperty();
		}
	}

	public class WorkWeekViewEnabledProperty : Property<bool>
	{
		static WorkWeekViewEnabledProperty()
		{
			Instance = new WorkWeekViewEnabledProperty();
		}
	}

	public class MonthViewEnabledProperty : Property<bool>
	{
		static MonthViewEnabledProperty()
		{
			Instance = new MonthViewEnabledProperty();
		}
	}

	public class WeekStartDayProperty : Property<WeekStartDay_Values>
	{
		/// <summary>
		/// Makes the week start day visible only while the week view flag is true, and names that
		/// flag as its one dependency.
		/// </summary>
		private class LocalVisibleResolver: IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return new string[] { WeekViewEnabledProperty.Instance.Name};
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return WeekViewEnabledProperty.Instance.GetValue(properties);
			}
		}

		static WeekStartDayProperty()
		{
			Instance = new WeekStartDayProperty();
		}
	}

	public class DefaultContentViewProperty : Property<ContentViewOptions>
	{
		/// <summary>
		/// Picks a default by the priority Week, WorkWeek, Day, Month, which is not the listing
		/// order; with Day and Week both enabled, the default is Week.
		/// </summary>
		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				if (properties.GetPropertyValue<bool>(WeekViewEnabledProperty.Instance.Name))
				{
					value = ContentViewOptions.Week;
				}
				else if (properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.Instance.Name))
				{
					value = ContentViewOptions.WorkWeek;
				}
				else if (properties.GetPropertyValue<bool>(DayViewEnabledProperty.Instance.Name))
				{
					value = ContentViewOptions.Day;
				}
				else if (properties.GetPropertyValue<bool>(MonthViewEnabledProperty.Instance.Name))
				{
					value = ContentViewOptions.Month;
				}
				// When no view is enabled, value stays null and the method returns false, so no
				// default is offered.
				return (value != null);
			}

			public string[] GetDependencies()
			{
				return new string[] {DayViewEnabledProperty.Instance.Name, WeekViewEnabledProperty.Instance.Name,
												WorkWeekViewEnabledProperty.Instance.Name, MonthViewEnabledProperty.Instance.Name  };
			}
		}

		/// <summary>
		/// Supplies the selectable values and is installed on Instance below; only one value may be
		/// chosen, because non-exclusive values are not supported.
		/// </summary>
		private class LocalValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				return ((ContentViewOptions)value).ToString();
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// Maps a name back by matching each enum member's ToString output; an unknown name
				// makes First throw InvalidOperationException.
				return typeof(ContentViewOptions).GetEnumValues().OfType<ContentViewOptions>().First(v => v.ToString() == name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// With no view enabled, all four options are offered and the later checks all
				// fail, so nothing is listed twice. With only Day and Month enabled, the result is
				// Day, Month.
				if (!properties.GetPropertyValue<bool>(DayViewEnabledProperty.Instance.Name)
					&& !properties.GetPropertyValue<bool>(WeekViewEnabledProperty.Instance.Name)
					&& !properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.Instance.Name)
					&& !properties.GetPropertyValue<bool>(MonthViewEnabledProperty.Instance.Name))
				{
					yield return new ValuesItem(ContentViewOptions.Day, ContentViewOptions.Day.ToString());
					yield return new ValuesItem(ContentViewOptions.Week, ContentViewOptions.Week.ToString());
					yield return new ValuesItem(ContentViewOptions.WorkWeek, ContentViewOptions.WorkWeek.ToString());
					yield return new ValuesItem(ContentViewOptions.Month, ContentViewOptions.Month.ToString());
				}
				if (properties.GetPropertyValue<bool>(DayViewEnabledProperty.Instance.Name))
				{
					yield return new ValuesItem(ContentViewOptions.Day, ContentViewOptions.Day.ToString());
				}
				if (properties.GetPropertyValue<bool>(WeekViewEnabledProperty.Instance.Name))
				{
					yield return new ValuesItem(ContentViewOptions.Week, ContentViewOptions.Week.ToString());
				}
				if (properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.Instance.Name))
				{
					yield return new ValuesItem(ContentViewOptions.WorkWeek, ContentViewOptions.WorkWeek.ToString());
				}
				if (properties.GetPropertyValue<bool>(MonthViewEnabledProperty.Instance.Name))
				{
					yield return new ValuesItem(ContentViewOptions.Month, ContentViewOptions.Month.ToString());
				}
			}
		}

		static DefaultContentViewProperty()
		{
			Instance = new DefaultContentViewProperty()
			{
				ValuesResolver = new LocalValuesResolver()
			};
		}
	}
}
