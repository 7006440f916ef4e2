/*
 * Defines a text property under the intent based navigation category, with an empty default, that
 * appears only on a Domain object whose IDEnumDefinedValues property holds at least one value. The
 * private constructor and the static Instance make one shared definition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class DomainDescriptionForLLMProperty : Property<string>
    {
        private const string PropertyName = "DomainDescriptionForLLM";

        private DomainDescriptionForLLMProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultValue = "";
            VisibleResolver = new LocalVisibleResolver();
        }

        public static readonly DomainDescriptionForLLMProperty Instance =
            new DomainDescriptionForLLMProperty();

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return new string[] { };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The null-conditional chain plus == true treats a domain with no
                // IDEnumDefinedValues value the same as one with an empty list. Both hide the
                // property, and neither throws.
                return ResolverHelper.GetObject(properties) is Artech.Genexus.Common.Objects.Domain domain &&
                       domain.GetPropertyValue<Artech.Genexus.Common.CustomTypes.EnumValues>("IDEnumDefinedValues")?.Values.Any() == true;
            }
        }
    }
}
