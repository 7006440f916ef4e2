/*
 * Chooses the default summary generator procedure for a grid's filter summary, and shows the
 * property only when the grid layout has a filter summary. The default follows the model's
 * SELDAZOGeneralSettings. A custom render setting uses the configured reference; otherwise a
 * procedure is looked up by name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.GarroTix.Editor
{
    internal class SummaryGeneratorResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            KBModel model = ResolverHelper.GetModel(properties);
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
            // With FilterSummaryRender set to DefinedCustom, the default is the
            // DefaultSummaryGenerator setting as stored. If that setting holds no reference, the
            // method returns false.
            if (settings.GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.DefinedCustom)
            {
                value = settings.GetPropertyValue<KBObjectReference>("DefaultSummaryGenerator");
            }
            else
            {
                // Looks up the procedure named "K2BGetTagCollectionForFilterValues" in the model.
                // If it is absent, value stays null and no default is reported.
                Procedure defaultFilterSummaryDefault = Procedure.Get(model, new QualifiedName("K2BGetTagCollectionForFilterValues"));
                if (defaultFilterSummaryDefault != null)
                {
                    value = new KBObjectReference(defaultFilterSummaryDefault);
                }
            }
            return (value != null);
        }

        public string[] GetDependencies()
        {
            // Returns an empty array: the default reads only model settings.
            return new string[0];
        }

        public bool IsVisible(IPropertyBag properties)
        {
            LayoutObject layout = ESResolversHelper.GetGridElementLayout(properties);
            // Hidden both when no grid layout is found and when the layout lacks a filter summary.
            return (layout != null && layout.HasFilterSummary);
        }
    }
}
