/*
 * Defines the MaxSelectionSize property, which defaults to 0. It is visible only when the proxy
 * reports a collection context and ControlType is one of the types in supportedControlTypes.
 */
using System.Linq;
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class ControlInfoCollectionMaxSelectionSizeProperty : LanviRa.Utils.Property<int>
    {
        public const string PropertyName = "MaxSelectionSize";

        public ControlInfoCollectionMaxSelectionSizeProperty(IControlInfoResolverProxy proxy)
            : base(PropertyName)
        {
            DefaultValue = 0;
            VisibleResolver = new ControlInfoCollectionMaxSelectionSizeVisibleResolver(proxy);
        }

        /// <summary>
        /// The control types for which a maximum selection size applies; adding a type here makes
        /// the property visible for it.
        /// </summary>
        private static readonly Types.LanviRaControlType_Enum[] supportedControlTypes = {
            Types.LanviRaControlType_Enum.ImageRegionSelectorLanviRa,
            Types.LanviRaControlType_Enum.ColorOptionPickerLanviRa
        };

        class ControlInfoCollectionMaxSelectionSizeVisibleResolver : IVisibleResolver
        {
            private readonly IControlInfoResolverProxy proxy;

            public ControlInfoCollectionMaxSelectionSizeVisibleResolver(IControlInfoResolverProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new[] { "ControlType" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The proxy check runs first, so ControlType is only read in a collection context.
                // Only ControlType is listed as a dependency; the collection-context test is not
                // tied to a listed property.
                return proxy.IsInCollectionContext(properties) && supportedControlTypes.Contains(properties.GetPropertyValue<Types.LanviRaControlType_Enum>("ControlType"));
            }
        }
    }
}
