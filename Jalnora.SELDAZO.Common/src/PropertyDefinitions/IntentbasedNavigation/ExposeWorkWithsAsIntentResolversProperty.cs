/*
 * Defines a boolean property in the intent based navigation category with a default of false. The
 * private constructor leaves the static Instance as its single definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class ExposeWorkWithsAsIntentResolversProperty : Property<bool>
    {
        private const string PropertyName = "ExposeWorkWithsAsIntentResolvers";

        private ExposeWorkWithsAsIntentResolversProperty() : base(PropertyName)
        {
            DefaultValue = false;
            Category = "item\\Intent based navigation";
        }

        public static readonly ExposeWorkWithsAsIntentResolversProperty Instance =
            new ExposeWorkWithsAsIntentResolversProperty();
    }
}
