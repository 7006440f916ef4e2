/*
 * Declares property descriptors for a settings model. A component user control property checks
 * that a referenced user control declares a fixed set of properties, and it defaults to a control
 * looked up by qualified name. Two column-layout properties get visibility resolvers that ask a
 * supplied proxy about the responsive context. A group of query viewer properties follows, two of
 * which are visible only when another query viewer property holds a given value. Each property
 * class assigns a single instance to Instance in its static constructor, and each resolver
 * returns, as dependencies, the names of the properties it reads.
 */
using System.Linq;

using Artech.Packages.Patterns;
using Artech.Architecture.BL.Framework.Services.GenXtensions;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Properties;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Common.Location;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public partial class GeneralSettingsComponentUserControlProperty: Property<KBObjectReference>
	{
        /// <summary>
        /// Returns true only when r resolves in model to a UserControl whose definition declares
        /// every name in RequiredProperties. Otherwise it adds exactly one error at position and
        /// returns false. A null r, an unresolved reference and an object that is not a UserControl
        /// all reach the empty-control error through the ?. and as operators.
        /// </summary>
        public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model,
            OutputMessages messages, IPosition position)
        {
            var uc = r?.GetKBObject(model) as UserControl;
            if (uc == null)
            {
                messages.Add(new OutputError(Messages.ComponentUserControlCannotBeEmpty, MessageLevel.Error, position));
                return false;
            }
            // The query is lazy, so it is evaluated by Any and again by Join. For example, a
            // definition that declares Title, Icon and Open but not ShowBorders yields the single
            // name ShowBorders in the error message.
            var missingProperties = RequiredProperties.Where(p =>
                uc.GetDefinition().GetPropertiesDefinition().All(prop => prop.Name != p));
            if (missingProperties.Any())
            {
                messages.Add(new OutputError(
                    string.Format(Messages.ComponentUserControlMustContainProperties,
                        string.Join(", ", missingProperties), uc.QualifiedNameString),
                    MessageLevel.Error, position));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Supplies the default by looking up the user control named K2BT_Component in the model
        /// taken from the property bag. When no such control exists, value stays null and false is
        /// returned, so no default is produced. It declares no dependencies because it reads no
        /// other property.
        /// </summary>
        private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue (IPropertyBag properties, out object value)
			{
				value = null;
				KBModel model = ResolverHelper.GetModel(properties);
				UserControl uc = UserControl.Get(model, new QualifiedName("K2BT_Component"));
				if (uc != null)
				{
					value = new KBObjectReference(uc);
				}
				return value != null;
			}
			
			public string[] GetDependencies ()
			{
				return new string[0];
			}
		}

        /// <summary>
        /// These are the names a selected control must declare, and their order sets the order in
        /// which missing names appear in the error text.
        /// </summary>
        private static readonly string[] RequiredProperties = { "Title", 
            "Icon", "Open", 
            "ShowBorders" };

        static GeneralSettingsComponentUserControlProperty()
        {
            Instance = new GeneralSettingsComponentUserControlProperty();
        }
    }

    public abstract class ColumnsContentDistributionProperty : Property<ColumnsContentDistribution>
	{
		/// <summary>
		/// Shows the distribution property only when the proxy reports a responsive context for the
		/// bag; no other property is read, hence the empty dependency list.
		/// </summary>
		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly IColumnsPropertiesProxy proxy;

            public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies ()
			{
				return new string[0];
			}

			public bool IsVisible (IPropertyBag properties)
			{
				return proxy.IsInResponsiveContext(properties);
			}
		}
	}

    public abstract class ColumnsResponsiveSizesProperty : Property<ResponsiveSizes>
    {
		/// <summary>
		/// Shows responsive sizes only in a responsive context and only when the distribution
		/// property's value is ColumnsPercentages. For example, the sizes stay hidden for any other
		/// distribution value. ContentDistribution is listed as a dependency because that value is
		/// read here.
		/// </summary>
		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly IColumnsPropertiesProxy proxy;

            public LocalVisibleResolver(IColumnsPropertiesProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies ()
			{
				return new string[] {"ContentDistribution"};
			}
		 
			public bool IsVisible (IPropertyBag properties)
			{
                return proxy.IsInResponsiveContext(properties) && proxy.GetColumnsContentDistributionProperty().GetValue(properties) == ColumnsContentDistribution.ColumnsPercentages;
			}
		}
	}

    // Properties values are defined in QueryObjectPropertiesObject class
    public class QueryViewerProperties
    {
        /// <summary>
        /// Like each property class in this group, it stores its single instance in Instance from
        /// its static constructor.
        /// </summary>
        public class AutoRefreshGroupProperty : Property<string>
        {
            static AutoRefreshGroupProperty()
            {
                Instance = new AutoRefreshGroupProperty();
            }
        }
        public class IncludeMaxAndMinProperty : Property<bool>
        {
            static IncludeMaxAndMinProperty()
            {
                Instance = new IncludeMaxAndMinProperty();
            }
        }
        public class IncludeSparklineProperty : Property<bool>
        {
            static IncludeSparklineProperty()
            {
                Instance = new IncludeSparklineProperty();
            }
        }
        public class IncludeTrendProperty : Property<bool>
        {
            static IncludeTrendProperty()
            {
                Instance = new IncludeTrendProperty();
            }
        }

        public class MapTypeProperty : Property<QueryObjectPropertiesObject.MapType_Enum>
        {

            class MyVisibleResolver : IVisibleResolver
            {
                /// <summary>
                /// Lists the output type property's name because IsVisible reads that value.
                /// </summary>
                static string[] m_dependsOn = new string[] { QueryViewerProperties.OutputTypeProperty.Instance.Name };
                public string[] GetDependencies()
                {
                    return m_dependsOn;
                }

                public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
                {
                    // The map type is visible only when the output type is GeographicMap; every
                    // other output type hides it.
                    QueryObjectPropertiesObject.OutputType_Enum output = QueryViewerProperties.OutputTypeProperty.Instance.GetValue(properties);
                    return output == QueryObjectPropertiesObject.OutputType_Enum.GeographicMap;
                }
            }
            static MapTypeProperty()
            {
                Instance = new MapTypeProperty();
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
        public class TrendPeriodProperty : Property<QueryObjectPropertiesObject.TrendPeriod_Enum>
        {

            class MyVisibleResolver : IVisibleResolver
            {
                /// <summary>
                /// Lists the include-trend property's name because IsVisible reads that value.
                /// </summary>
                static string[] m_dependsOn = new string[] { QueryViewerProperties.IncludeTrendProperty.Instance.Name };
                public string[] GetDependencies()
                {
                    return m_dependsOn;
                }

                public bool IsVisible(Jalnora.Common.Properties.IPropertyBag properties)
                {
                    // The trend period is shown exactly when IncludeTrend is true in this bag.
                    return QueryViewerProperties.IncludeTrendProperty.Instance.GetValue(properties);
                }
            }
            static TrendPeriodProperty()
            {
                Instance = new TrendPeriodProperty();
            }
        }
        public class OutputTypeProperty : Property<QueryObjectPropertiesObject.OutputType_Enum>
        {
            static OutputTypeProperty()
            {
                Instance = new OutputTypeProperty();
            }
        }
    }
}
