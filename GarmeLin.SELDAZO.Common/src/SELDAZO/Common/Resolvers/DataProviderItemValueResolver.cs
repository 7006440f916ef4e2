/*
 * Adds a rule for the LanviRa combo box: it stays hidden when its data provider outputs
 * K2BT_ExtendedControlValues. Other control types go straight to the base check.
 */
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
    public class DataProviderItemValueResolver : ControlInfoDataProviderItemResolver
    {
        public override bool IsVisible(IPropertyBag properties)
        {
            if (properties.GetPropertyValue<string>("controlType") != "Dynamic Combo Box LanviRa")
                return base.IsVisible(properties);

            var dataProviderReference = properties.GetPropertyValue<KBObjectReference>("dataProviderReference");
            // The cast gives null when the reference is missing or points to something that isn't
            // a DataProvider.
            var dataProviderRelated = (dataProviderReference != null ? dataProviderReference.GetKBObject(ResolverHelper.GetModel(properties)) : null) as DataProvider;
            if (!base.IsVisible(properties))
                return false;

            var skdRelatedReference = dataProviderRelated != null ? dataProviderRelated.GetPropertyValue<KBObjectReference>("OutputSDT") : null;

            // A missing provider or OutputSDT gives null here, which never equals the name, so the
            // control stays visible.
            return (skdRelatedReference != null ? skdRelatedReference.GetName(dataProviderRelated != null ? dataProviderRelated.Model : null) : null) != "K2BT_ExtendedControlValues";
        }
    }
}
