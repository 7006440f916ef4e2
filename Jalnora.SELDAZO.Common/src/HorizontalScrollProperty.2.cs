/*
 * Holds the single shared HorizontalScrollProperty, which the static constructor creates. Its
 * default resolver copies the model-wide HorizontalScroll setting from the general settings into
 * the property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public partial class HorizontalScrollProperty : Property<HorizontalScrollEnum>
    {
        public static HorizontalScrollProperty Instance
        {
            get
            {
                return _instance;
            }
        }
        static HorizontalScrollProperty()
        {
            // This runs once, before the first static access, so Instance is set before any read.
            _instance = new HorizontalScrollProperty();
        }

        private class LocalDefaultResolver : IDefaultResolver, IResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                K2BGeneralSettings generalSettings = K2BGeneralSettings.GetK2BGeneralSettings((KBModel)ResolverHelper.GetModel(properties));
                // The default is stored as the enum member's name string, not as a boxed
                // HorizontalScrollEnum.
                value = ((PropertiesObject)generalSettings).GetPropertyValue<HorizontalScrollEnum>("HorizontalScroll").ToString();
                // Enum ToString does not return null, so a default is always reported.
                return value != null ? true : false;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }
    }
}
