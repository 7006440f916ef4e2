/*
 * Holds the visibility and default rules for intent based navigation properties.
 * VisibleWhenModuleIsInstalled shows a property only when the model behind the property bag
 * contains the LanviRaIntentBasedNavigation module, and both Expose properties use it. Each Expose
 * property is a singleton whose default comes from the matching KB-wide setting in
 * SELDAZOGeneralSettings, so an item follows that setting until it is set explicitly.
 * EntityManagerIntentResolverDescriptionVisibleResolver adds a second condition to the module
 * check: the entity manager must also be exposed.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using System;
using System.Linq;
namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation
{

    /// <summary>
    /// Visible property for properties that are shown when module is installed
    /// </summary>
    public class VisibleWhenModuleIsInstalled : IVisibleResolver
    {
        /// <summary>
        /// Get the resolver dependencies
        /// </summary>
        /// <returns>Array containing the dependencies of the resolver</returns>
        public virtual string[] GetDependencies()
        {
            // There are no dependencies because the result depends only on the model's modules,
            // not on other properties in the bag.
            return new string[0];
        }

        /// <summary>
        /// Get a value indicating whether the property is visible.
        /// </summary>
        /// <param name="properties">Containing properties</param>
        /// <returns>true if the property is visible, false otherwise.</returns>
        public virtual bool IsVisible(IPropertyBag properties)
        {           
            KBModel model = ResolverHelper.GetModel(properties);
            QualifiedName moduleName = new QualifiedName("LanviRaIntentBasedNavigation");

            // When Module.Get returns null the module is absent, so the property is hidden.
            return (Module.Get(model, moduleName) != null);
        }
    }

    public class ExposeWorkWithAsIntentResolverProperty : LanviRa.Utils.Property<bool>
    {
        public const string PropertyName = "ExposeWorkWithAsIntentResolver";

        public static readonly ExposeWorkWithAsIntentResolverProperty Instance = new ExposeWorkWithAsIntentResolverProperty();


        private ExposeWorkWithAsIntentResolverProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new VisibleWhenModuleIsInstalled();
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Reads the plural-named KB-wide property from the general settings of the model
                // that owns this bag. Returning true on every path makes that value the item's
                // default.
                value = Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation.ExposeWorkWithsAsIntentResolversProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties)));
                return true;
            }

            public string[] GetDependencies()
            {
                return new string[0];
            }
        }
    }

    public class ExposeEntityManagerAsIntentResolverProperty : LanviRa.Utils.Property<bool>
    {
        public const string PropertyName = "ExposeEntityManagerAsIntentResolver";

        public static readonly ExposeEntityManagerAsIntentResolverProperty Instance = new ExposeEntityManagerAsIntentResolverProperty();

        private ExposeEntityManagerAsIntentResolverProperty() : base(PropertyName)
        {
            Category = "item\\Intent based navigation";
            DefaultResolver = new LocalDefaultResolver();
            VisibleResolver = new VisibleWhenModuleIsInstalled();
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Follows the same scheme as the Work With default, but reads the entity manager
                // setting.
                value = Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation.ExposeEntityManagersAsIntentResolversProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(ResolverHelper.GetModel(properties)));
                return true;
            }

            public string[] GetDependencies()
            {
                return new string[0];
            }
        }
    }

    public class EntityManagerIntentResolverDescriptionVisibleResolver : VisibleWhenModuleIsInstalled
    {
      
        public override string[] GetDependencies()
        {
            // Appends ExposeEntityManagerAsIntentResolver to the base list, which is empty,
            // because IsVisible below reads that property. The result is a one-element array.
            return base.GetDependencies().Append(ExposeEntityManagerAsIntentResolverProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The && stops after a false module check, so the expose property is read only when
            // the module is installed.
            return (base.IsVisible(properties)) && (ExposeEntityManagerAsIntentResolverProperty.Instance.GetValue(properties));
        }
    }
}
