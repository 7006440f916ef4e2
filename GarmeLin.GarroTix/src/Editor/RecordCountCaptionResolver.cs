/*
 * Supplies the default and visibility of a record-count caption property. The default is read from
 * the model's general settings value "RecordCountCaption". The property is shown only when three
 * things hold: the pattern root uses "Responsive Web Design" web form defaults, the referenced
 * responsive layout has a record-count textblock, and the settings enable generating that
 * textblock.
 */
namespace GarmeLin.GarroTix.Editor
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Resolvers;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Artech.Packages.Patterns.Objects;
    using GarmeLin.SELDAZO.Common.Helpers;

    internal class RecordCountCaptionResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            KBModel model = ResolverHelper.GetModel(properties);
            value = SELDAZOGeneralSettings.Get(model).GetPropertyValue<string>("RecordCountCaption");
            // A default is always reported as found, even when the setting holds null.
            return true;
        }        

        public string[] GetDependencies()
        {
            return new[] { "ResponsiveLayoutObject" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            if (ResolversHelper.GetPatternElement(properties).InstancePart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
            {
                KBModel model = ResolverHelper.GetModel(properties);

                // If the layout reference property is unset, the null-conditional passes a null
                // key to the cache.
                LayoutObject layout = LayoutObjectCache.GetLayoutObject(properties.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObjectReference")?.EntityKey, model);

                // A missing layout, or one without a record-count textblock, falls through to
                // false.
                if (layout != null && layout.HasRecordCountTextblock)
                {
                    return SELDAZOGeneralSettings.Get(model).GetPropertyValue<bool>("GenerateRecordCountTextblock");
                }
            }

            return false;
        }
    }
}
