/*
 * Defines a singleton boolean property that is visible only when the intent navigation module is
 * installed, with a default computed per pattern element from its column-selection settings.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class IncludeInIntentResolverDescriptionProperty : LanviRa.Utils.Property<bool>
    {
        private const string PropertyName = "IncludeInIntentResolverDescription";

        private IncludeInIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            VisibleResolver = new VisibleWhenModuleIsInstalled();
            DefaultResolver = new LocalDefaultResolver();
        }

        //Singleton access
        public static readonly IncludeInIntentResolverDescriptionProperty Instance = new IncludeInIntentResolverDescriptionProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = true;
                var element = ResolversHelper.GetPatternElement(properties);
                // The default becomes false only when the parent and the element both have
                // AllowRuntimeColumnSelection true and the element's SelectedByDefault is false.
                // For example, true/true/false gives false, while a false on either
                // AllowRuntimeColumnSelection keeps it true.
                if (element?.Parent?.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection") ??false)
                {
                    if (element?.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection") ?? false)
                    {
                        if (!element.Attributes.GetPropertyValue<bool>("SelectedByDefault"))
                            value = false;
                    }
                }
                   
                // Returns true on every path, including when no pattern element is found.
                return true;
            }

            /// <summary>
            /// Names the element properties read above; the parent's AllowRuntimeColumnSelection is
            /// not listed.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[]
                {
                    "SelectedByDefault",
                    "AllowRuntimeColumnSelection"
                };
            }
        }
    }
}
