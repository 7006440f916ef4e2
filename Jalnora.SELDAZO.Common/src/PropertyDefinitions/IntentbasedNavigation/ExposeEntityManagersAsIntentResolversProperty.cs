/*
 * Defines a boolean property, false by default and filed under the intent based navigation
 * category. The private constructor means it is reached only through the shared Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class ExposeEntityManagersAsIntentResolversProperty : Property<bool>
    {
        private const string PropertyName = "ExposeEntityManagersAsIntentResolvers";

        private ExposeEntityManagersAsIntentResolversProperty() : base(PropertyName)
        {
            DefaultValue = false;
            Category = "item\\Intent based navigation";
        }

        public static readonly ExposeEntityManagersAsIntentResolversProperty Instance =
            new ExposeEntityManagersAsIntentResolversProperty();
    }
}
