/*
 * Reference property limited to data provider objects. Its helper follows the stored reference to
 * the data provider, then to the provider's OutputSDT reference, and returns that SDT's name.
 */
using System;
using Artech.Common.Helpers.Data;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class DataProviderPropertyBase : KBObjectReferenceProperty
    {

        /// <summary>
        /// Returns null when any link in the chain is missing. That covers no reference under
        /// PropertyName, a referenced object that is not a DataProvider, no OutputSDT reference,
        /// and an SDT that does not resolve.
        /// </summary>
        public static string GetReturnSDTName(IPropertyBag properties)
        {
            Jalnora.Architecture.Common.Objects.KBObjectReference dataproviderReference = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>(PropertyName);
            // The "as" cast gives null for an object of another type, and the next check treats
            // that the same as a missing reference.
            DataProvider dataprovider = (dataproviderReference != null ? dataproviderReference.GetKBObject(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)) : null) as DataProvider;

            if (dataprovider == null)
                return null;

            Jalnora.Architecture.Common.Objects.KBObjectReference reference = dataprovider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT");
            if (reference == null)
                return null;

            // Resolved in the data provider's own model, not in the model taken from the property
            // bag.
            object sdtObj = reference.GetKBObject(dataprovider.Model);
            if (sdtObj == null)
                return null;

            return ((Jalnora.Udm.Framework.Entity)sdtObj).Name;
        }

        static DataProviderPropertyBase()
        {

            // Limits accepted references to the data provider object class. It is set once for the
            // type.
            m_objectTypes = new Guid[] { Jalnora.Genexus.Common.ObjClass.DataProvider };
        }

    }
}
