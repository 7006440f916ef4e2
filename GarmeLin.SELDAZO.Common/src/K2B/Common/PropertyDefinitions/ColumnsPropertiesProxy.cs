/*
 * Pairs a columns proxy with a columns-content-distribution property. The property is built around
 * the proxy's singleton, and the proxy returns the property's singleton and asks ResolversHelper
 * whether generation is responsive.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class ColumnsPropertiesProxy : IColumnsPropertiesProxy
    {
        /// <summary>
        /// The proxy's static field never touches the property, so the two singletons can be
        /// initialized in either order without a cycle.
        /// </summary>
        public static readonly ColumnsPropertiesProxy Instance = new ColumnsPropertiesProxy();

        public bool IsInResponsiveContext(IPropertyBag properties)
        {
            return ResolversHelper.IsGeneratingResponsive(properties);
        }

        public Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty GetColumnsContentDistributionProperty()
        {
            return ColumnsContentDistributionProperty.Instance;
        }
    }

    public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
    {
        public static readonly ColumnsContentDistributionProperty Instance = new ColumnsContentDistributionProperty();

        private ColumnsContentDistributionProperty() : base(ColumnsPropertiesProxy.Instance)
        {
        }        
    }
}
