/*
 * Declares the boolean GenerateRecordCountTextblock property with two resolvers. Visibility is
 * read through an IRecordCountPropertiesProxy, which supplies the names and values of the layout
 * object and page-count properties. The default comes from the model's K2BGeneralSettings object
 * under this same property name.
 */
using System.Windows.Forms;

using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class GenerateRecordCountTextblockProperty : LanviRa.Utils.Property<bool>
    {
        static GenerateRecordCountTextblockProperty()
        {
            PropertyName = "GenerateRecordCountTextblock";
        }

        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(IRecordCountPropertiesProxy proxy)
            {
                this.proxy = proxy;
            }

            public string[] GetDependencies()
            {
                return new string[] { proxy.GetLayoutObjectPropertyName(), proxy.GetDisplayPageCountPropertyName() };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The && chain short-circuits: the layout object is fetched only when generating
                // responsive, and the page count is read only if that layout has a record count
                // textblock.
                return proxy.IsGeneratingResponsive(properties) && proxy.GetLayoutObject(properties).HasRecordCountTextblock && proxy.GetDisplayPageCount(properties);
            }
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver()
            {
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The general settings value stored under this property's own name becomes the
                // default, and the method reports success in every case.
                value = K2BGeneralSettings.GetK2BGeneralSettings(ResolverHelper.GetModel(properties)).GetPropertyValue<bool>(GenerateRecordCountTextblockProperty.PropertyName);

                return true;
            }

            public string[] GetDependencies()
            {
                // Null means this default names no other property it depends on.
                return null;
            }
        }
    }
}
