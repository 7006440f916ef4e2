/*
 * Defines a text property whose default describes the Work With option, picked by the knowledge
 * base language. The nested resolver reads the language name from the model's KB properties. It
 * returns an English, Spanish or Portuguese template that uses %1 for a single record type and %2
 * after "several", and it gives no default for other languages.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class WorkWithIntentResolverDescriptionTemplateProperty :
        Property<string>
    {
        private const string PropertyName = "WorkWithIntentResolverDescriptionTemplate";

        private WorkWithIntentResolverDescriptionTemplateProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly WorkWithIntentResolverDescriptionTemplateProperty Instance =
            new WorkWithIntentResolverDescriptionTemplateProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The switch keys on the KB language object's name. The resulting template is the
                // same for every object in that KB.
                switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
                {
                    case "English":
                        // %1 appears twice, in "all instances of %1" and "a single %1", while %2
                        // appears once after "several". Any filler must therefore handle repeated
                        // markers.
                        value = "This option allows the user to see all instances of %1. The user can filter the list and perform actions on it. Use this option to see information for several %2 at once, not to see information for a single %1 (in that case, use the Entity Manager).";
                        return true;
                    case "Spanish":
                        value = "Esta opción permite ver todas las instancias de %1. El usuario puede filtrar la lista y realizar acciones sobre ella. " +
                            "Use esta opción para ver información de varios %2 al mismo tiempo, no para ver la información de un único %1 (para eso usar el Entity Manager).";
                        return true;
                    case "Portuguese":
                        value = "Esta opção permite ver todas as instâncias de %1. O usuário pode filter a lista e realizar ações sobre ela. " +
                            "Use esta opção para ver informação de vários %2 ao mesmo tempo, não para ver a informação de um único %1 (nesse caso utilizar o Entity Manager).";
                        return true;
                }
                // For a language outside the three cases, value is null and false means no default
                // is offered.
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
