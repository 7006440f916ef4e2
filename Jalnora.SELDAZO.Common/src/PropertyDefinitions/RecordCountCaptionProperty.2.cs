/*
 * Declares the RecordCountCaption string property. It is shown only when a record count textblock
 * will be generated, and its default comes entirely from the IRecordCountPropertiesProxy passed
 * in.
 */
using System.Windows.Forms;

using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class RecordCountCaptionProperty : LanviRa.Utils.Property<string>
    {
        static RecordCountCaptionProperty()
        {
            PropertyName = "RecordCountCaption";
        }

        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                // Adds the GenerateRecordCountTextblock name to the proxy's two property names,
                // because IsVisible also reads that flag from the same property bag.
                return new string[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName(), GenerateRecordCountTextblockProperty.PropertyName };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // These are the textblock flag's own visibility conditions in a different order,
                // plus the flag itself must be true.
                return proxy.IsGeneratingResponsive(properties) && proxy.GetDisplayPageCount(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && properties.GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);
            }
        }

        private partial class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver(IRecordCountPropertiesProxy proxy)
            {
                this.proxy = proxy;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always reports success, so whatever the proxy returns, null included, is taken
                // as the default.
                value = proxy.GetRecordCountDefaultValue(properties);

                return true;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }
    }
}
