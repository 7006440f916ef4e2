/*
 * Defines a text property in the intent based navigation category whose default comes from a
 * nested resolver keyed on the knowledge base language. The resolver reads the language from the
 * model reached through the property bag. The static Instance is the one shared definition.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class IntentClassificationPromptProperty : Property<string>
    {
        private const string PropertyName = "IntentClassificationPrompt";

        private IntentClassificationPromptProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly IntentClassificationPromptProperty Instance =
            new IntentClassificationPromptProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // English, Spanish and Portuguese all set the same value and return true. Any
                // other KB language leaves the value null and returns false, so no default is
                // supplied for it.
                switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
                {
                    case "English":
                        value = "";
                        return true;
                    case "Spanish":
                        value = "";
                        return true;
                    case "Portuguese":
                        value = "";
                        return true;
                }
                value = null;
                return false;
            }

            public string[] GetDependencies()
            {
                // No dependency names are listed, because the default reads only the KB language,
                // not other properties of the bag.
                return new string[] { };
            }
        }
    }
}
