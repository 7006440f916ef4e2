/*
 * Computes default texts for the display, insert, update and delete intents of an entity manager.
 * Each of the four string properties is a singleton with a private nested resolver. The resolver
 * takes the pattern element and the model from the property bag and reads the transaction from the
 * parent element's "transaction" attribute. It then builds a format(...) expression from three
 * parts: the template for that intent in the model's general settings, the transaction's
 * description, and the plural from PluralizerResolver. The four classes differ only in their key
 * and in which template property they read. All four share one visibility rule.
 */
using Artech.Genexus.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation;
using LanviRa.Utils;
using LanviRa.Utils.Language;
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    /// <summary>
    /// Default description for the display intent. It is an expression string built from the
    /// model's template and the transaction's names.
    /// </summary>
    public class EntityManagerDisplayIntentResolverDescriptionProperty : LanviRa.Utils.Property<string>
    {
        /// <summary>
        /// The key for this value in the property bag. Each of the four classes has its own key, so
        /// each intent's description can be set separately.
        /// </summary>
        private const string PropertyName = "EntityManagerIntentResolverDescription";

        /// <summary>
        /// Private, so the static Instance below is the only object. It sets the editor category,
        /// the computed default and the visibility rule used by all four description properties.
        /// </summary>
        private EntityManagerDisplayIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            // Visible only when the intent-based navigation module exists in the model and
            // entity-manager exposure is on for the item.
            VisibleResolver = new EntityManagerIntentResolverDescriptionVisibleResolver();
        }

        //Singleton access
        public static readonly EntityManagerDisplayIntentResolverDescriptionProperty Instance = new EntityManagerDisplayIntentResolverDescriptionProperty();

        /// <summary>
        /// Holds no state. Every call derives the default from the element's parent transaction and
        /// the model's general settings.
        /// </summary>
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // With no parent transaction, no default is reported.
                value = null;

                // The element whose properties are being resolved. Its parent supplies the
                // transaction read below.
                PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                // The model is needed twice: to reach the general settings that hold the template,
                // and to pluralize the description.
                KBModel model = ResolverHelper.GetModel(properties);


                // The transaction comes from the parent element, so this only resolves under an
                // element that has a "transaction".
                Transaction transaction = element.Parent?.Attributes.GetPropertyValue <Transaction>("transaction");
                // If there is no parent or its transaction is unset, value stays null and no
                // default is reported.
                if (transaction != null)
                {

                    // Produces format("<template>", "<description>", "<plural>"). For a
                    // transaction described as Customer with the plural Customers, this gives
                    // format("<template>", "Customer", "Customers"). Quotes inside these texts are
                    // not escaped.
                    value = "format(\"" +
                    EntityManagerDisplayIntentResolverDescriptionTemplateProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) +
                        "\", \"" + transaction.Description+
                        "\", \"" + PluralizerResolver.GetPluralDescription(model,transaction.Description) +
                        "\")";

                }
               

                // True only when the expression was built. That expression is never empty, because
                // the format call and quotes are always added.
                return (value != null);
            }

            /// <summary>
            /// There are no dependencies, so the default is not recomputed when sibling properties
            /// change.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[]
                {
                        
                };
            }
        }
    }

    /// <summary>
    /// Same scheme as the display description, using the insert template.
    /// </summary>
    public class EntityManagerInsertIntentResolverDescriptionProperty : LanviRa.Utils.Property<string>
    {
        /// <summary>
        /// A separate key from the display description, so the insert text can be overridden on its
        /// own.
        /// </summary>
        private const string PropertyName = "EntityManagerInsertIntentResolverDescription";

        private EntityManagerInsertIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new EntityManagerIntentResolverDescriptionVisibleResolver();
        }

        //Singleton access
        public static readonly EntityManagerInsertIntentResolverDescriptionProperty Instance = new EntityManagerInsertIntentResolverDescriptionProperty();

        /// <summary>
        /// Follows the same steps as the display resolver. Only the template property it reads
        /// differs.
        /// </summary>
        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;

                PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                KBModel model = ResolverHelper.GetModel(properties);


                // A missing parent or unset transaction leaves value null, and the method returns
                // false.
                Transaction transaction = element.Parent?.Attributes.GetPropertyValue<Transaction>("transaction");
                if (transaction != null)
                {

                    // For a transaction described as Invoice with the plural Invoices, this gives
                    // format("<insert template>", "Invoice", "Invoices").
                    value = "format(\"" +
                    EntityManagerInsertIntentResolverDescriptionTemplateProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) +
                        "\", \"" + transaction.Description +
                        "\", \"" + PluralizerResolver.GetPluralDescription(model, transaction.Description) +
                        "\")";

                }


                return (value != null);
            }

            /// <summary>
            /// Empty, so the insert default is not recomputed when sibling properties change.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[]
                {
                        
                };
            }
        }
    }

    /// <summary>
    /// Same scheme as the display description, using the update template.
    /// </summary>
    public class EntityManagerUpdateIntentResolverDescriptionProperty : LanviRa.Utils.Property<string>
    {
        private const string PropertyName = "EntityManagerUpdateIntentResolverDescription";

        private EntityManagerUpdateIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            // Uses the same entity-manager visibility rule, so all four descriptions show and hide
            // together.
            VisibleResolver = new EntityManagerIntentResolverDescriptionVisibleResolver();
        }

        //Singleton access
        public static readonly EntityManagerUpdateIntentResolverDescriptionProperty Instance = new EntityManagerUpdateIntentResolverDescriptionProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;

                PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                KBModel model = ResolverHelper.GetModel(properties);


                Transaction transaction = element.Parent?.Attributes.GetPropertyValue<Transaction>("transaction");
                if (transaction != null)
                {

                    // Reads the update template from the model-wide settings. The description and
                    // plural parts are the same as for the other intents.
                    value = "format(\"" +
                    EntityManagerUpdateIntentResolverDescriptionTemplateProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) +
                        "\", \"" + transaction.Description +
                        "\", \"" + PluralizerResolver.GetPluralDescription(model, transaction.Description) +
                        "\")";

                }


                return (value != null);
            }

            public string[] GetDependencies()
            {
                return new string[]
                {
                        
                };
            }
        }
    }

    /// <summary>
    /// Same scheme as the display description, using the delete template.
    /// </summary>
    public class EntityManagerDeleteIntentResolverDescriptionProperty : LanviRa.Utils.Property<string>
    {
        private const string PropertyName = "EntityManagerDeleteIntentResolverDescription";

        private EntityManagerDeleteIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            // Same visibility rule as the display, insert and update descriptions.
            VisibleResolver = new EntityManagerIntentResolverDescriptionVisibleResolver();
        }

        //Singleton access
        public static readonly EntityManagerDeleteIntentResolverDescriptionProperty Instance = new EntityManagerDeleteIntentResolverDescriptionProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;

                PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                KBModel model = ResolverHelper.GetModel(properties);


                Transaction transaction = element.Parent?.Attributes.GetPropertyValue<Transaction>("transaction");
                if (transaction != null)
                {

                    // For a transaction described as Order, this gives format("<delete template>",
                    // "Order", "Orders"), assuming the pluralizer returns Orders.
                    value = "format(\"" +
                    EntityManagerDeleteIntentResolverDescriptionTemplateProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) +
                        "\", \"" + transaction.Description +
                        "\", \"" + PluralizerResolver.GetPluralDescription(model, transaction.Description) +
                        "\")";

                }

                // Reports a default only when a transaction was found and the expression was
                // built.
                return (value != null);
            }

            /// <summary>
            /// No dependencies, the same as the other three intents.
            /// </summary>
            public string[] GetDependencies()
            {
                return new string[]
                {
                        
                };
            }
        }
    }
}
