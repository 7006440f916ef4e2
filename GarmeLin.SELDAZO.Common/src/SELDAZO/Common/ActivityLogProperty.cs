/*
 * Specializes the shared activity-log property so that it is hidden whenever Layout is "InGrid",
 * and gives it a default that follows that visibility. One Resolver, which depends on Layout,
 * serves as both the visible and the default resolver, and both of its methods call back into the
 * singleton's IsVisible. When the property is visible, the default comes from the activity log
 * setting of the model resolved from the bag; when it is hidden, the default is Disabled.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common
{
    public class ActivityLogProperty : LanviRa.Utils.PropertiesDefinition.ActivityLogProperty
    {
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        public ActivityLogProperty()
        { 
            Resolver defineResolver = new Resolver();

            DefaultResolver = defineResolver;
            VisibleResolver = defineResolver;
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The base check must pass as well, so an "InGrid" layout hides the property even when
            // the base would show it.
            return base.IsVisible(properties) && properties.GetPropertyValue<string>("Layout") != "InGrid";
        }

        public static ActivityLogProperty Instance { get; } = new ActivityLogProperty();

        #region Nested Classes


        #region Resolver

        private class Resolver : IVisibleResolver, IDefaultResolver
        {
            private static readonly string[] dependencies = new string[]
            { "Layout" };

            #region IPropertyResolverDependents Members

            public string[] GetDependencies()
            { return dependencies; }
            #endregion // IPropertyResolverDependent Members

            #region IPropertyVisibleResolver Members
            public bool IsVisible(IPropertyBag properties)
            {
                // Goes through Instance so that the Layout rule in the override applies.
                return Instance.IsVisible(properties);
            }

            #endregion // IPropertyVisibleResolver Members

            #region IPropertyDefaultResolver Members
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                if (Instance.IsVisible(properties))
                {
                    value = ActivityLog.GetActivityLogSettingsValue(ResolverHelper.GetModel(properties));
                }
                else
                {
                    value = ActivityLogValue.Disabled;
                }
                return true;
            }

            #endregion // IPropertyDefaultResolver Members
        }
        #endregion // Resolver

        #endregion // Nested classes
    }
}
