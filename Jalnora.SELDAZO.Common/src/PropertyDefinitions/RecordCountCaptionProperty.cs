/*
 * String property holding the caption of the record-count textblock. It is shown only when
 * responsive generation is on, page count is displayed, the layout object has a record-count
 * textblock, and that textblock is actually generated. Its default text comes from the proxy.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class RecordCountCaptionProperty : Property<string>
    {
        public static readonly string PropertyName;

        class LocalVisibleResolver : IVisibleResolver
        {
            private readonly IRecordCountPropertiesProxy proxy;

            public LocalVisibleResolver(IRecordCountPropertiesProxy proxy) : base()
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Adds the textblock-generation flag to the layout and page-count properties,
                // because visibility also reads that flag.
                return new string[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Example: a layout object of null yields null from `?.`, which is not `== true`,
                // so the caption is hidden instead of throwing.
                return proxy.IsGeneratingResponsive(properties)
                    && proxy.GetDisplayPageCount(properties)
                    && proxy.GetLayoutObject(properties)?.HasRecordCountTextblock == true
                    && properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
            }
        }

        class LocalDefaultResolver : IDefaultResolver
        {
            private readonly IRecordCountPropertiesProxy proxy;

            public LocalDefaultResolver(IRecordCountPropertiesProxy proxy) : base()
            {
                this.proxy = proxy;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Delegates entirely to the proxy and always reports that a default exists.
                value = proxy.GetRecordCountDefaultValue(properties);
                return true;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }

        static RecordCountCaptionProperty()
        {
            PropertyName = "RecordCountCaption";
        }
    }
}
