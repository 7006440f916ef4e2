/*
 * Defines a text property whose default describes the display option, chosen by the knowledge base
 * language through a nested default resolver. English, Spanish and Portuguese each get a
 * two-sentence template. Any other language gets no default. The templates use two markers, %1 and
 * %2, and point readers toward the Work With option when several records are involved.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class EntityManagerDisplayIntentResolverDescriptionTemplateProperty :
        Property<string>
    {
        private const string PropertyName = "EntityManagerDisplayIntentResolverDescriptionTemplate";

        private EntityManagerDisplayIntentResolverDescriptionTemplateProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly EntityManagerDisplayIntentResolverDescriptionTemplateProperty Instance =
            new EntityManagerDisplayIntentResolverDescriptionTemplateProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The language is read from the KB properties of the model behind the bag. The
                // template therefore follows the KB language, not the edited object.
                switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
                {
                    // %1 sits where a single record is meant and %2 follows "several", so whatever
                    // fills the template must supply both markers. In the example "a %1 ...
                    // several %2", one value is singular and one plural.
                    case "English":
                        value = "This option allows the user to see detailed information for a %1 and its related components. " +
                            "This option is not suitable to perform searches or see the information for several %2, in that case, use the Work With.";
                        return true;
                    case "Spanish":
                        value = "Esta opción permite al usuario ver información detallada de un %1 y su información relacionada. " +
                            "Esta opción no es buena para realizar búsquedas o ver la información de varios %2, en ese caso utilizar el Work With.";
                        return true;
                    case "Portuguese":
                        value = "Esta opção permite ao usuário ver informação detalhada de um %1 e a informação relacionada a ele. " +
                            "Esta opção não é boa para realizar pesquisas ou ver a informação de vários %2, nesse caso usar o Work With.";
                        return true;
                }
                // For a language outside the three cases, value stays null and false signals that
                // no default was produced.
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
