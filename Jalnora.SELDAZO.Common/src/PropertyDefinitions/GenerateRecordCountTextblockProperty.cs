/*
 * Boolean property that turns on generation of a record-count textblock. A proxy supplies the
 * related layout and page-count settings, which decide whether the property is shown. Its default
 * comes from the model's general settings entry stored under this property's own name.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class GenerateRecordCountTextblockProperty : Property<bool>
    {
        public static readonly string PropertyName;

        /// <summary>
        /// Shows the property only when responsive generation is on, the layout object has a
        /// record-count textblock, and the page count is displayed.
        /// </summary>
        class LocalVisibleResolver : IVisibleResolver
        {
            private readonly IRecordCountPropertiesProxy proxy;

            public LocalVisibleResolver(IRecordCountPropertiesProxy proxy) : base()
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Lists the names of the layout-object and page-count properties whose values this
                // check reads.
                return new[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The `&&` chain short-circuits, so the layout object is fetched only while
                // generation is responsive.
                return proxy.IsGeneratingResponsive(properties)
                    && proxy.GetLayoutObject(properties).HasRecordCountTextblock
                    && proxy.GetDisplayPageCount(properties);
            }
        }

        class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The general setting is looked up by `PropertyName`, so the setting and this
                // property must share the name "GenerateRecordCountTextblock".
                value = K2BGeneralSettings.GetK2BGeneralSettings(ResolverHelper.GetModel(properties)).GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
                return true;
            }

            public string[] GetDependencies()
            {
                // Null means the default depends on no other property in the bag.
                return null;
            }
        }

        static GenerateRecordCountTextblockProperty()
        {
            // Assigned once here; the default and visibility resolvers of this property and of the
            // caption property all read this name.
            PropertyName = "GenerateRecordCountTextblock";
        }
    }
}
