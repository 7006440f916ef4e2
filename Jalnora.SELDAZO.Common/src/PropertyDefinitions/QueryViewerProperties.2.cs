/*
 * Each static constructor creates the singleton Instance of its query viewer property. Two
 * resolvers tie visibility to another property: map type shows only when output type is Map, and
 * trend period shows only while include trend is true. Each resolver builds its dependency array
 * once from the controlling property's Instance.Name.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class QueryViewerProperties
	{
		public partial class AutoRefreshGroupProperty : Property<string>
		{
			static AutoRefreshGroupProperty()
			{
				Instance = new AutoRefreshGroupProperty();
			}
		}

		public partial class IncludeMaxAndMinProperty : Property<bool>
		{
			static IncludeMaxAndMinProperty()
			{
				Instance = new IncludeMaxAndMinProperty();
			}
		}

		public partial class IncludeSparklineProperty : Property<bool>
		{
			static IncludeSparklineProperty()
			{
				Instance = new IncludeSparklineProperty();
			}
		}

		public partial class IncludeTrendProperty : Property<bool>
		{
			static IncludeTrendProperty()
			{
				Instance = new IncludeTrendProperty();
			}
		}

		public partial class MapTypeProperty : Property<QueryObjectPropertiesObject.MapType_Enum>
		{
			private partial class MyVisibleResolver : IVisibleResolver
			{
				/// <summary>
				/// Returns the single array built in the static constructor, shared by every call.
				/// </summary>
				public string[] GetDependencies()
				{
					return m_dependsOn;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					// The output type is read from the same bag, and any value other than Map
					// hides the map type.
					QueryObjectPropertiesObject.OutputType_Enum value = OutputTypeProperty.Instance.GetValue(properties);
					return value == QueryObjectPropertiesObject.OutputType_Enum.Map;
				}

				static MyVisibleResolver()
				{
					// Touching OutputTypeProperty.Instance runs that class's static constructor
					// first, so Name is read from a created instance.
					m_dependsOn = new string[1] { OutputTypeProperty.Instance.Name };
				}
			}

			static MapTypeProperty()
			{
				Instance = new MapTypeProperty();
			}
		}

		public partial class OrientationProperty : Property<QueryObjectPropertiesObject.Orientation_Enum>
		{
			static OrientationProperty()
			{
				Instance = new OrientationProperty();
			}
		}

		public partial class ShowDataAsProperty : Property<QueryObjectPropertiesObject.ShowDataAs_Enum>
		{
			static ShowDataAsProperty()
			{
				Instance = new ShowDataAsProperty();
			}
		}

		public partial class TrendPeriodProperty : Property<QueryObjectPropertiesObject.TrendPeriod_Enum>
		{
			private partial class MyVisibleResolver : IVisibleResolver
			{
				public string[] GetDependencies()
				{
					return m_dependsOn;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					// Visibility is the include trend flag itself, so turning trend off hides the
					// period.
					return QueryViewerProperties.IncludeTrendProperty.Instance.GetValue(properties);
				}

				static MyVisibleResolver()
				{
					// The dependency is the include trend property's name, matching the value
					// IsVisible reads.
					m_dependsOn = new string[1] { QueryViewerProperties.IncludeTrendProperty.Instance.Name };
				}
			}

			static TrendPeriodProperty()
			{
				Instance = new TrendPeriodProperty();
			}
		}

		public partial class OutputTypeProperty : Property<QueryObjectPropertiesObject.OutputType_Enum>
		{
			static OutputTypeProperty()
			{
				Instance = new OutputTypeProperty();
			}
		}
	}
}
