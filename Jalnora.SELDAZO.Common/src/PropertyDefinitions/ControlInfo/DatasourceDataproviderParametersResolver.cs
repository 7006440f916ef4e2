/*
 * Adds one exception to the data-provider-source rule. The parameters are hidden for a
 * SuggestLanviRa control whose data provider returns K2BT_ExtendedControlValues and, according to
 * LanviRaExtendedControlsHelper, has parameters for the suggest control type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using System.Linq;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    internal class DatasourceDataproviderParametersResolver : PropertyVisibleIfDataProviderDatasourceUsedResolver
    {
        public override string[] GetDependencies()
        {
            // DataProvider is appended so that choosing another provider makes visibility be
            // evaluated again.
            return base.GetDependencies().Append("DataProvider").ToArray(); 
        }
        public override bool IsVisible(IPropertyBag properties)
        {
            // The reference is resolved against the model taken from the bag. An unset reference,
            // or an object that is not a DataProvider, gives null. This lookup runs before the
            // base check.
            DataProvider dataProvider = properties.GetPropertyValue<KBObjectReference>("DataProvider")?.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
            return base.IsVisible(properties) && !(GetControlType(properties) == LanviRaControlType_Enum.SuggestLanviRa && 
                                                   DataProviderPropertyBase.GetReturnSDTName(properties) == "K2BT_ExtendedControlValues" && 
                                                   LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(dataProvider));
        }
    }
}
