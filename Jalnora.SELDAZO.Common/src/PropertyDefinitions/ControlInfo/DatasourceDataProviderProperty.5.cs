/*
 * Defines an abstract property holding a KBObjectReference named "DataProvider". A static helper
 * follows that reference to a DataProvider object, then follows the provider's "OutputSDT"
 * reference, and reports that SDT's name.
 */
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Genexus.Common;
using GarmeLin;
using Artech.Common.Helpers;
using Artech.Genexus.Common.ImageResources;
using LanviRa.Utils;
using Artech.Common.Properties.Property_Types;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties.Serializers;
using GarmeLin.WorkWithDevices;
using Artech.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataProviderProperty : Property<KBObjectReference>
    {
        static DatasourceDataProviderProperty()
        {
            PropertyName = "DataProvider";
        }

        /// <summary>
        /// Returns null at the first broken link: no reference in the bag, a target that is not a
        /// DataProvider, no OutputSDT reference, or an SDT that does not resolve.
        /// </summary>
        public static string GetReturnSDTName(IPropertyBag properties)
        {
            // Resolves the reference in the model obtained from the bag through
            // ResolverHelper.GetModel, and the as-cast turns any non-DataProvider target into
            // null.
            DataProvider dataProvider = properties.GetPropertyValue<KBObjectReference>(PropertyName)?.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
            if (dataProvider == null)
                return null;

            KBObjectReference outputSDTRef = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
            if (outputSDTRef == null)
                return null;

            // Resolves the SDT in the data provider's own model rather than the bag's model.
            KBObject outputSDT = outputSDTRef.GetKBObject(dataProvider.Model);
            return outputSDT?.Name;
        }
    }
}
