/*
 * Defines the DataProvider reference property and a helper that follows it to the data provider's
 * output structured data type. GetReturnSDTName resolves two references in turn, the bag's
 * DataProvider value and then the provider's OutputSDT, and returns null as soon as either one
 * yields nothing.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Properties.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Utils;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
    {
        public static string GetReturnSDTName(IPropertyBag properties)
        {
            // A missing reference, or one that does not resolve to a DataProvider in the bag's
            // model, leaves dataProvider null.
            KBObjectReference dataProviderReference = properties.GetPropertyValue<KBObjectReference>(PropertyName);
            DataProvider dataProvider = dataProviderReference?.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
            if (dataProvider == null)
            {
                return null;
            }

            // The output type is resolved in the provider's own model, not the one taken from the
            // bag.
            KBObject ro = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model);

            if (ro == null)
            {
                return null;
            }

            return ro.Name;
        }

        static DatasourceDataProviderProperty() { PropertyName = "DataProvider"; }
    }
}
