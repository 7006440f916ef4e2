/*
 * Groups the property definitions for a query viewer control: appearance class, selection,
 * auto-refresh group, output type, and the card and map display options. Each definition is a
 * shared singleton that sets its category, description and default. Some options depend on others:
 * the map type is shown only when the output type is Map, and the trend period only when Include
 * trend is on. Their visible resolvers read those other singletons directly, so the names they
 * return must match the properties they read.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class QueryViewerProperties
	{
		public class ClassProperty : LanviRa.Utils.PropertiesDefinition.ClassProperty
		{
			public static ClassProperty Instance { get; private set; } = new ClassProperty();
			protected ClassProperty()
			{
				Category = @"root\Appearance";
				// The default theme class is looked up per model, so each knowledge base resolves
				// its own "QueryViewer" class.
				DefaultResolver = new MyDefaultResolver();
			}

			private class MyDefaultResolver : IDefaultResolver
			{
				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					// The value is always a newly built wrapper, so the non-null check succeeds
					// and a default is reported every time.
					value = new GenericThemeClassReference(ThemeClass.Get(KBObjectUtils.GetModel(properties), "QueryViewer"));
					return (value != null);
				}

				public string[] GetDependencies()
				{
					// The default depends on no other property, so it does not need to be
					// recomputed when sibling values change.
					return Property<GenericThemeClassReference>.EmptyStringArray;
				}
			}
		}
		public class AllowSelectionProperty : LanviRa.Utils.PropertiesDefinition.AllowSelectionProperty
		{
			public static AllowSelectionProperty Instance { get; private set; } = new AllowSelectionProperty();

			protected AllowSelectionProperty()
			{
				Category = "root\\Behavior";
				// Selection is off unless the user turns it on.
				DefaultValue = false;
			}
		}
		public class AutoRefreshGroupProperty : Property<string>
		{
			public static readonly AutoRefreshGroupProperty Instance = new AutoRefreshGroupProperty();

			/// <summary>
			/// No default is set, so the group stays unset until the user gives one.
			/// </summary>
			protected AutoRefreshGroupProperty() : base("AutoRefreshGroup")
			{
				Category = "root\\Behavior";
			}
		}

		#region Card output type

		public class IncludeMaxAndMinProperty : Property<bool>
		{
			public static readonly IncludeMaxAndMinProperty Instance = new IncludeMaxAndMinProperty();

			public IncludeMaxAndMinProperty() : base("IncludeMaxAndMin", "Include max and min")
			{
				Category = "root\\Output\\Card options";
				Description = "Specifies whether to include the maximum and minimum values in the series.";
				DefaultValue = false;
			}
		}

		public class IncludeSparklineProperty : Property<bool>
		{
			public static readonly IncludeSparklineProperty Instance = new IncludeSparklineProperty();

			public IncludeSparklineProperty() : base("IncludeSparkline", "Include sparkline")
			{
				Category = "root\\Output\\Card options";
				Description = "Specifies whether to include a sparkline chart for the values or not.";
				DefaultValue = false;
			}
		}

		public class IncludeTrendProperty : Property<bool>
		{
			public static readonly IncludeTrendProperty Instance = new IncludeTrendProperty();

			public IncludeTrendProperty() : base("IncludeTrend", "Include trend")
			{
				Category = "root\\Output\\Card options";
				Description = "Specifies whether to include a trend mark for the values or not.";
				DefaultValue = false;
			}
		}

		public class MapTypeProperty : Property<QueryObjectPropertiesObject.MapType_Enum>
		{
			public static readonly MapTypeProperty Instance = new MapTypeProperty();

			public MapTypeProperty() : base("MapType", "Map type")
			{
				Category = @"root\Output\Map options";
				Description = "Map type, when the control renders a map.";
				DefaultValue = QueryObjectPropertiesObject.MapType_Enum.WorldMap;
				VisibleResolver = new MyVisibleResolver();
			}

			private class MyVisibleResolver : IVisibleResolver
			{
				/// <summary>
				/// Lists the output type property because IsVisible reads it. It is built from
				/// OutputTypeProperty.Instance.Name, so renaming that property changes this
				/// dependency with it.
				/// </summary>
				private static readonly string[] m_dependsOn = new string[] {OutputTypeProperty.Instance.Name};

				public string[] GetDependencies()
				{
					return m_dependsOn;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					var value = OutputTypeProperty.Instance.GetValue(properties);
					// Only the Map output type shows this option. For example, Chart, the default,
					// hides it.
					return value == QueryObjectPropertiesObject.OutputType_Enum.Map;
				}
			}
		}
		public class OrientationProperty : Property<QueryObjectPropertiesObject.Orientation_Enum>
		{
			public static readonly OrientationProperty Instance = new OrientationProperty();

			public OrientationProperty() : base("Orientation", "Orientation")
			{
				Category = "root\\Output\\Card options";
				// No default is set here, unlike the other card options.
				Description = "Specifies whether to arrange the attributes horizontally or vertically when more than one data attribute is present.";
			}
		}
		public class ShowDataAsProperty : Property<QueryObjectPropertiesObject.ShowDataAs_Enum>
		{
			public static readonly ShowDataAsProperty Instance = new ShowDataAsProperty();

			public ShowDataAsProperty() : base("ShowDataAs", "Show data as")
			{
				Category = "root\\Output\\Card options";
				Description = "Specifies whether to show the actual values, the values as a percentage of the target values, or both";
				DefaultValue = QueryObjectPropertiesObject.ShowDataAs_Enum.Value;
			}
		}
		public class TrendPeriodProperty : Property<QueryObjectPropertiesObject.TrendPeriod_Enum>
		{
			public static readonly TrendPeriodProperty Instance = new TrendPeriodProperty();

			public TrendPeriodProperty() : base("TrendPeriod", "Trend period")
			{
				Category = "root\\Output\\Card options";
				Description = "Specifies the period of time to calculate the trend.";
				DefaultValue = QueryObjectPropertiesObject.TrendPeriod_Enum.Year;
				VisibleResolver = new MyVisibleResolver();
			}

			private class MyVisibleResolver : IVisibleResolver
			{
				/// <summary>
				/// Depends on Include trend, the only value IsVisible reads.
				/// </summary>
				private static readonly string[] m_dependsOn = new string[] {IncludeTrendProperty.Instance.Name};

				public string[] GetDependencies()
				{
					return m_dependsOn;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					// The trend period is visible exactly when Include trend is true, so with the
					// default of false it is hidden.
					return IncludeTrendProperty.Instance.GetValue(properties);
				}
			}
		}

		#endregion

		public class OutputTypeProperty : Property<QueryObjectPropertiesObject.OutputType_Enum>
		{
			public static OutputTypeProperty Instance = new OutputTypeProperty();

			/// <summary>
			/// The stored name is "Type", and the map option's visibility refers to it by that
			/// name.
			/// </summary>
			protected OutputTypeProperty() : base("Type", "Type")
			{
				Category = "root\\Output";
				Description =
					"The output type to be used: Card, Chart, Map, Pivot Table, Table or Default (this last one value depends on the object assigned to the control)";
				// Chart is the starting output, which keeps map options hidden until Map is
				// chosen.
				DefaultValue = QueryObjectPropertiesObject.OutputType_Enum.Chart;
			}
		}
	}
}
