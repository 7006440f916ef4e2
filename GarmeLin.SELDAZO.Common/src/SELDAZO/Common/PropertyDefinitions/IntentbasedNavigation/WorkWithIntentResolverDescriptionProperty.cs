/*
 * Gives the work-with intent its default text and its visibility rule. The visible resolver adds
 * the work-with exposure flag to the module check it inherits. The description property's resolver
 * finds the transaction through the element's parent. It then builds a format(...) expression from
 * the work-with template in the model's general settings, the transaction's description and its
 * plural.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using System.Linq;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils.Language;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{
    /// <summary>
    /// Shown only when the module is installed and work-with exposure is on. The dependency makes
    /// visibility refresh when that flag changes.
    /// </summary>
    public class WorkWithIntentResolverDescriptionVisibleResolver : VisibleWhenModuleIsInstalled
    {
      
        public override string[] GetDependencies()
        {
            // Keeps the base dependencies, which are none, and adds the exposure flag's key. A
            // change to that flag then makes visibility be re-evaluated.
            return base.GetDependencies().Append(ExposeWorkWithAsIntentResolverProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The module check runs first. Because of &&, the exposure flag is read only when the
            // module is present.
            return (base.IsVisible(properties)) && (ExposeWorkWithAsIntentResolverProperty.Instance.GetValue(properties));
        }
    }
    /// <summary>
    /// Default description for the work-with intent, built from the model's template and the
    /// transaction's names.
    /// </summary>
    public class WorkWithIntentResolverDescriptionProperty : LanviRa.Utils.Property<string>
    {
        /// <summary>
        /// The key under which the work-with description is stored in the property bag.
        /// </summary>
        private const string PropertyName = "WorkWithIntentResolverDescription";

        private WorkWithIntentResolverDescriptionProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            // Uses the work-with rule, not the entity-manager one. The property hides when
            // work-with exposure is off, even if entity managers are exposed.
            VisibleResolver = new WorkWithIntentResolverDescriptionVisibleResolver();
        }

        //Singleton access
        public static readonly WorkWithIntentResolverDescriptionProperty Instance = new WorkWithIntentResolverDescriptionProperty();

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;

                PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);
                // The model is used both for the general settings that hold the template and for
                // pluralizing.
                KBModel model = ResolverHelper.GetModel(properties);


                // Without a parent transaction, no default is given.
                Transaction transaction = element.Parent?.Attributes.GetPropertyValue<Transaction>("transaction");
                // For example, a transaction described as Product with the plural Products gives
                // format("<work-with template>", "Product", "Products").
                if (transaction != null)
                {
                           
                    // Gives format("<template>", "<description>", "<plural>"). Quotes inside these
                    // texts are not escaped.
                    value = "format(\"" +
                    WorkWithIntentResolverDescriptionTemplateProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) +
                    "\", \"" + transaction.Description+
                    "\", \"" + PluralizerResolver.GetPluralDescription(model,transaction.Description) +
                    "\")";
                  
                }

                // False when no transaction was found. In that case value stays null.
                return (value != null);
            }

            public string[] GetDependencies()
            {
                // Empty, so changing sibling properties does not recompute this default.
                return new string[]
                {
                        
                };
            }
        }
    }
}
