using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Defaults to a reference to the data provider LanviRaNumericRangeProviderSample if it exists
	/// in the model, otherwise null, yet always reports success.
	/// </summary>
	class NumericRangeSetProviderResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBObject dataProvider = KBObject.Get(ResolverHelper.GetModel(properties), ObjClass.DataProvider, new QualifiedName("LanviRaNumericRangeProviderSample"));
			value = (dataProvider != null) ? new KBObjectReference(dataProvider) : null;
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { };
		}
	}
}
