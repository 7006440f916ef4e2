/*
 * Defines a text property whose default describes the update option, localized by the knowledge
 * base language. The nested default resolver reads the KB language object's name from the model
 * behind the property bag. It picks one of three sentences that each contain a single %1 marker
 * and reports no default for any other language. Access goes through the shared Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    public class EntityManagerUpdateIntentResolverDescriptionTemplateProperty :
        Property<string>
    {
        private const string PropertyName = "EntityManagerUpdateIntentResolverDescriptionTemplate";

        private EntityManagerUpdateIntentResolverDescriptionTemplateProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly EntityManagerUpdateIntentResolverDescriptionTemplateProperty Instance =
            new EntityManagerUpdateIntentResolverDescriptionTemplateProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The matching uses exact names: "English", "Spanish" and "Portuguese". Any other
                // spelling or language skips every case.
                switch (KBLanguageProperty.Instance.GetValue(ResolverHelper.GetModel(properties).KB.Properties).ObjName)
                {
                    case "English":
                        value = "This option allows the user to update a %1.";
                        return true;
                    case "Spanish":
                        value = "Esta opción permite al usuario actualizar un %1.";
                        return true;
                    case "Portuguese":
                        value = "Esta opção permite ao usuário atualizar um %1.";
                        return true;
                }
                // The null value and false result tell the property system that no default applies
                // here.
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
