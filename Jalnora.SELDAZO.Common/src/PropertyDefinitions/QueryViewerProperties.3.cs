/*
 * Declares the query viewer property definitions. Each one is a Property subclass whose static
 * constructor stores one shared Instance. Two of them carry visibility resolvers. Map type is
 * shown only for Map or VisualizationCustom output, and trend period only when IncludeTrend is
 * true. Each resolver's static constructor keeps the name of the property it reads in an array,
 * and GetDependencies returns that array.
 */
using Artech.Architecture.UI.Framework.Packages.Patterns.Services.Properties;
using Artech.Common.Properties;
using Artech.GXplorer.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties;
using System;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class QueryViewerProperties
	{
		#region Query Viewer
		public class AutoRefreshGroupProperty : Property<String>
		{
			static AutoRefreshGroupProperty()
			{
				Instance = new AutoRefreshGroupProperty();
			}
		}
		public class IncludeMaxAndMinProperty : Property<Boolean>
		{
			static IncludeMaxAndMinProperty()
			{
				Instance = new IncludeMaxAndMinProperty();
			}
		}
		public class IncludeSparklineProperty : Property<Boolean>
		{
			static IncludeSparklineProperty()
			{
				Instance = new IncludeSparklineProperty();
			}
		}
		public class IncludeTrendProperty : Property<Boolean>
		{
			static IncludeTrendProperty()
			{
				Instance = new IncludeTrendProperty();
			}
		}
		public partial class MapTypeProperty : Property<QueryObjectPropertiesObject.MapType_Enum>
		{
			static MapTypeProperty()
			{
				Instance = new MapTypeProperty();
			}
			private partial class MyVisibleResolver : IVisibleResolver
			{
				public string[] GetDependencies()
				{
					// The cast gives back the array set in the static constructor below, so every
					// call returns that same array instance.
					return (string[])m_dependsOn;
				}
				/// <summary>
				/// Map type is relevant only when the output type is Map or VisualizationCustom.
				/// </summary>
				public bool IsVisible(IPropertyBag properties)
				{
					// Reads the output type from the same bag through the OutputType singleton,
					// the property listed as the dependency.
					QueryObjectPropertiesObject.OutputType_Enum outputType = QueryViewerProperties.OutputTypeProperty.Instance.GetValue(properties);
					return outputType == QueryObjectPropertiesObject.OutputType_Enum.Map || outputType == QueryObjectPropertiesObject.OutputType_Enum.VisualizationCustom;
				}
				static MyVisibleResolver()
				{
					m_dependsOn = new string[] { QueryViewerProperties.OutputTypeProperty.Instance.Name };
				}
			}
		}
		public class OrientationProperty : Property<QueryObjectPropertiesObject.Orientation_Enum>
		{
			static OrientationProperty()
			{
				Instance = new OrientationProperty();
			}
		}
		public class ShowDataAsProperty : Property<QueryObjectPropertiesObject.ShowDataAs_Enum>
		{
			static ShowDataAsProperty()
			{
				Instance = new ShowDataAsProperty();
			}
		}
		public partial class TrendPeriodProperty : Property<QueryObjectPropertiesObject.TrendPeriod_Enum>
		{
			static TrendPeriodProperty()
			{
				Instance = new TrendPeriodProperty();
			}
			private partial class MyVisibleResolver : IVisibleResolver
			{
				public string[] GetDependencies()
				{
					return (string[])m_dependsOn;
				}
				public bool IsVisible(IPropertyBag properties)
				{
					// A false value hides trend period, so the period is offered only while a
					// trend is included.
					return QueryViewerProperties.IncludeTrendProperty.Instance.GetValue(properties) == true;
				}
				static MyVisibleResolver()
				{
					// Lists IncludeTrend as the only dependency, which matches the single property
					// that IsVisible reads.
					m_dependsOn = new string[] { QueryViewerProperties.IncludeTrendProperty.Instance.Name };
				}
			}
		}
		/// <summary>
		/// The MapType resolver reads this property's value, but the property has no resolver of
		/// its own.
		/// </summary>
		public class OutputTypeProperty : Property<QueryObjectPropertiesObject.OutputType_Enum>
		{
			static OutputTypeProperty()
			{
				Instance = new OutputTypeProperty();
			}
		}
		#endregion



	}
}
