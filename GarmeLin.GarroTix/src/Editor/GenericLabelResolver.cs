/*
 * Base for default-value resolvers whose value is a per-language label. Subclasses supply three
 * strings, and GetDefaultValue combines them with the KB model to produce the property's default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    abstract class GenericLabelResolver : IDefaultResolver
    {

        protected abstract string EnglishLabel
        {
            get;
        }

        protected  abstract string SpanishLabel
        {
            get;

        }
        protected  abstract string PortugueseLabel
        {
            get;

        }
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {

            // The chained casts expect a PropertyManager owned by pattern element attributes whose
            // instance is PatternSettings. Any other owner turns a cast into null, and the next
            // member access throws.
            KBModel model = (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance 
                as PatternSettings).Model;

            value = ResolversHelper.GetLanguageResolver(model, EnglishLabel, SpanishLabel, PortugueseLabel);

            // Always reports that a default was supplied.
            return true;
        }

        public string[] GetDependencies() => null;
    }
}
