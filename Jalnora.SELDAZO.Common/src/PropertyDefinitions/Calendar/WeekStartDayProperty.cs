using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class DayViewEnabledProperty : Property<bool>
    {
        /// <summary>
        /// The four view flags all default to true; their values drive the visibility, default and
        /// choices of WeekStartDay and DefaultContentView.
        /// </summary>
        public const String PropertyName = "DayViewEnabled";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly DayViewEnabledProperty Instance = new DayViewEnabledProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="DayViewEnabledProperty"/> class from being created.
        /// </summary>
        private DayViewEnabledProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
            DefaultValue = true;
        }
    }
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class WeekViewEnabledProperty : Property<bool>
    {
        public const String PropertyName = "WeekViewEnabled";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly WeekViewEnabledProperty Instance = new WeekViewEnabledProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="WeekViewEnabledProperty"/> class from being created.
        /// </summary>
        private WeekViewEnabledProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
            DefaultValue = true;
        }
    }
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class WorkWeekViewEnabledProperty : Property<bool>
    {
        public const String PropertyName = "WorkWeekViewEnabled";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly WorkWeekViewEnabledProperty Instance = new WorkWeekViewEnabledProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="WorkWeekViewEnabledProperty"/> class from being created.
        /// </summary>
        private WorkWeekViewEnabledProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
            DefaultValue = true;
        }
    }
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class MonthViewEnabledProperty : Property<bool>
    {
        public const String PropertyName = "MonthViewEnabled";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly MonthViewEnabledProperty Instance = new MonthViewEnabledProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="MonthViewEnabledProperty"/> class from being created.
        /// </summary>
        private MonthViewEnabledProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
            DefaultValue = true;
        }
    }
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class WeekStartDayProperty : Property<WeekStartDay_Values>
    {
        public const String PropertyName = "WeekStartDay";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly WeekStartDayProperty Instance = new WeekStartDayProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="WeekStartDayProperty"/> class from being created.
        /// </summary>
        private WeekStartDayProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
			// The week start day is shown only while the Week view is enabled.
			VisibleResolver = new LocalVisibleResolver();
        }

        class LocalVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Lists WeekViewEnabled so visibility is re-evaluated when that flag changes.
			/// </summary>
			public string[] GetDependencies() { return new string[] { WeekViewEnabledProperty.PropertyName }; }
			public bool IsVisible(IPropertyBag properties)
			{
				return WeekViewEnabledProperty.Instance.GetValue(properties);
			}
		}
    }
    /// <summary>
    /// Defines the class for GeneXus properties
    /// </summary>
    public class DefaultContentViewProperty : Property<ContentViewOptions>
    {
        public const String PropertyName = "DefaultContentView";

        /// <summary>
        /// Gets the singleton instance of the property.
        /// </summary>
        public static readonly DefaultContentViewProperty Instance = new DefaultContentViewProperty();

        /// <summary>
        /// Prevents a default instance of the <see cref="DefaultContentViewProperty"/> class from being created.
        /// </summary>
        private DefaultContentViewProperty() : base(PropertyName)
        {
            Category = "item\\Calendar Views";
			DefaultResolver = new LocalDefaultResolver();
			ValuesResolver = new LocalValuesResolver();
        }

        class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies() { return new[] { DayViewEnabledProperty.PropertyName, WeekViewEnabledProperty.PropertyName, WorkWeekViewEnabledProperty.PropertyName, MonthViewEnabledProperty.PropertyName}; }
			/// <summary>
			/// The default view is picked in this order: Week, WorkWeek, Day, Month. With all four
			/// views disabled, no default is supplied and false is returned.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				if(properties.GetPropertyValue<bool>(WeekViewEnabledProperty.PropertyName))
				{
					 value = ContentViewOptions.Week;
				}
				else if(properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.PropertyName))
				{
					 value = ContentViewOptions.WorkWeek;
				}
				else if(properties.GetPropertyValue<bool>(DayViewEnabledProperty.PropertyName))
				{
					 value = ContentViewOptions.Day;
				}
				else if(properties.GetPropertyValue<bool>(MonthViewEnabledProperty.PropertyName))
				{
					 value = ContentViewOptions.Month;
				}
				return value != null;
			}
		}

        class LocalValuesResolver : IValuesResolver
		{
			public string[] GetDependencies() { return new[] { DayViewEnabledProperty.PropertyName, WeekViewEnabledProperty.PropertyName, WorkWeekViewEnabledProperty.PropertyName, MonthViewEnabledProperty.PropertyName}; }
			/// <summary>
			/// Value names are the enum member names, and GetValueFromName depends on that match.
			/// </summary>
			public string GetNameFromValue(object value) { return ((ContentViewOptions)value).ToString(); }
			/// <summary>
			/// First() throws when the name matches no ContentViewOptions member.
			/// </summary>
			public object GetValueFromName(string name) { return Enum.GetValues(typeof(ContentViewOptions)).OfType<ContentViewOptions>().First(v => v.ToString() == name); }
			public bool GetNonExclusiveValuesSupported() { return false; }
			public System.Collections.Generic.IEnumerable<Artech.Common.Properties.ValuesItem> GetValues(Artech.Common.Properties.IPropertyBag properties)
			{
				// With no view enabled, all four options are offered, so the list is never empty.
				if( !properties.GetPropertyValue<bool>(DayViewEnabledProperty.PropertyName) && 
						!properties.GetPropertyValue<bool>(WeekViewEnabledProperty.PropertyName) && 
						!properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.PropertyName) && 
						!properties.GetPropertyValue<bool>(MonthViewEnabledProperty.PropertyName))
				{
					yield return new ValuesItem(ContentViewOptions.Day, ContentViewOptions.Day.ToString());
					yield return new ValuesItem(ContentViewOptions.Week, ContentViewOptions.Week.ToString());
					yield return new ValuesItem(ContentViewOptions.WorkWeek, ContentViewOptions.WorkWeek.ToString());
					yield return new ValuesItem(ContentViewOptions.Month, ContentViewOptions.Month.ToString());
				}
				// Otherwise only the enabled views are offered, in the order Day, Week, WorkWeek,
				// Month.
				if(properties.GetPropertyValue<bool>(DayViewEnabledProperty.PropertyName) )
				{
					yield return new ValuesItem(ContentViewOptions.Day, ContentViewOptions.Day.ToString());
				}
				if(properties.GetPropertyValue<bool>(WeekViewEnabledProperty.PropertyName) )
				{
					yield return new ValuesItem(ContentViewOptions.Week, ContentViewOptions.Week.ToString());
				}
				if(properties.GetPropertyValue<bool>(WorkWeekViewEnabledProperty.PropertyName) )
				{
					yield return new ValuesItem(ContentViewOptions.WorkWeek, ContentViewOptions.WorkWeek.ToString());
				}
				if(properties.GetPropertyValue<bool>(MonthViewEnabledProperty.PropertyName) )
				{
					yield return new ValuesItem(ContentViewOptions.Month, ContentViewOptions.Month.ToString());
				}
			}
		}
    }
}
