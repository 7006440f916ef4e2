/*
 * Defines a text property whose default describes the insert option, localized by the KB language.
 * A nested default resolver looks up the language from the model's KB properties. It returns an
 * English, Spanish or Portuguese sentence with one %1 marker and returns false with a null value
 * for every other language. The static Instance is the only instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class EntityManagerInsertIntentResolverDescriptionTemplateProperty :
        Property<string>
    {
        private const string PropertyName = "EntityManagerInsertIntentResolverDescriptionTemplate";

        private EntityManagerInsertIntentResolverDescriptionTemplateProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly EntityManagerInsertIntentResolverDescriptionTemplateProperty Instance =
            new EntityManagerInsertIntentResolverDescriptionTemplateProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The choice depends only on the KB language name. Changing the edited object
                // never changes this default.
                switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
                {
                    case "English":
                        // Each of the three templates holds exactly one %1 marker and no %2,
                        // unlike the display and Work With templates.
                        value = "This option allows the user to create a %1.";
                        return true;
                    case "Spanish":
                        value = "Esta opción permite al usuario crear un %1.";
                        return true;
                    case "Portuguese":
                        value = "Esta opção permite ao usuário criar um %1.";
                        return true;
                }
                // An unmatched language, such as French, reaches this point and leaves the
                // property without a default value.
                value = null;
                return false;
            }

            public string[] GetDependencies()
            {
                return new string[] { };
            }
        }
    }
}
