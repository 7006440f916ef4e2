/*
 * Defines a singleton boolean property in the Intent based navigation category that defaults to
 * true and is shown only while VisibleWhenModuleIsInstalled finds the module in the model.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class IncludeAsIntentResolverParameterProperty : LanviRa.Utils.Property<bool>
    {
        private const string PropertyName = "IncludeAsIntentResolverParameter";

        private IncludeAsIntentResolverParameterProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            // A fixed default; unlike the description property, no resolver computes it per
            // element.
            DefaultValue = true;
            VisibleResolver = new VisibleWhenModuleIsInstalled();
        }

        //Singleton access
        public static readonly IncludeAsIntentResolverParameterProperty Instance = new IncludeAsIntentResolverParameterProperty();
    }
}
