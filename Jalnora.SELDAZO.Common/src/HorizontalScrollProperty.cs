/*
 * Declares the HorizontalScroll property as a singleton whose default is read from the model's
 * general settings.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public class HorizontalScrollProperty : Property<HorizontalScrollEnum>
    {
        protected HorizontalScrollProperty()
            : base("HorizontalScroll", "HorizontalScroll")
        {
            this.DefaultResolver = new LocalDefaultResolver();
        }

        class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                SELDAZOGeneralSettings set = SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties));
                // The default is stored as the enum member's name string, not as the enum value
                // itself.
                value = set.GetPropertyValue<HorizontalScrollEnum>("HorizontalScroll").ToString();
                return value != null;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }

        /// <summary>
        /// The constructor is protected, so this Instance is how outside code reaches the property.
        /// </summary>
        public static HorizontalScrollProperty Instance { get; } = new HorizontalScrollProperty();
    }
}
