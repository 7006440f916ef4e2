/*
 * Resolves the name of the structured data type that a referenced Data Provider outputs, returning
 * null at the first missing link. The reference is read from the property bag, resolved to a Data
 * Provider, and its OutputSDT reference is then resolved to an object whose name is returned.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DataProviderPropertyBase : KBObjectReferenceProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetReturnSDTName(IPropertyBag properties)
		{
			// Null if the stored reference is missing, does not resolve in the bag's model, or
			// resolves to something other than a DataProvider.
			DataProvider dataProvider = properties.GetPropertyValue<KBObjectReference>(PropertyName)?.GetKBObject(ResolverHelper.GetModel(properties)) as DataProvider;
			if (dataProvider == null)
			{
				return null;
			}
			KBObjectReference outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT");
			if (outputSdt == null)
			{
				return null;
			}
			// The OutputSDT reference is resolved against the Data Provider's own model, not the
			// bag's model.
			KBObject outputSdtObject = outputSdt.GetKBObject(dataProvider.Model);
			if (outputSdtObject == null)
			{
				return null;
			}
			return outputSdtObject.Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DataProviderPropertyBase()
		{
			// The inherited m_objectTypes is set to a single entry, the DataProvider object class.
			m_objectTypes = new Guid[1] { Jalnora.Genexus.Common.ObjClass.DataProvider };
		}
	}
}
