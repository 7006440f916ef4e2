/*
 * Reference property restricted to Data Provider objects, allowing an empty choice but not a
 * reference to a missing object. GetReturnSDTName follows the chosen Data Provider to its
 * OutputSDT and returns that SDT's name.
 */
using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework.References;
using Artech.Common.Diagnostics;
using Artech.Common.Location;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class DataProviderPropertyBase : KBObjectReferenceProperty
	{
		/// <summary>
		/// Static array shared by every instance as the list of allowed object types.
		/// </summary>
		private static readonly Guid[] m_objectTypes = [ObjClass.DataProvider];
		public const string PropertyName = "DataProvider";
		protected DataProviderPropertyBase()
			: base(PropertyName, "Data provider")
		{
			ObjectTypes = m_objectTypes;
			ReferenceAttribute.AllowNone = true;
			ReferenceAttribute.AllowMissingObject = false;
		}

		public static string GetReturnSDTName(IPropertyBag properties)
		{
			return GetReturnSDTName(properties, DataProviderPropertyBase.PropertyName);
		}

		/// <summary>
		/// Same, reading the Data Provider under dataProviderPropertyName. Used by part 008
		/// (GarmeLin.SELDAZO.Common), whose properties use their own names.
		/// </summary>
		public static string GetReturnSDTName(IPropertyBag properties, string dataProviderPropertyName)
		{
			// Each step below tolerates null, so the result is null when the property is empty,
			// when the object is not found or is not a DataProvider, when it has no OutputSDT, or
			// when that SDT cannot be resolved.
			var rPropValue = properties.GetPropertyValue<KBObjectReference>(dataProviderPropertyName);
			var kbModel = ResolverHelper.GetModel(properties);
			var dataProviderObj = rPropValue?.GetKBObject(kbModel) as DataProvider;
			return dataProviderObj?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProviderObj.Model)?.Name;
		}
	}
}
