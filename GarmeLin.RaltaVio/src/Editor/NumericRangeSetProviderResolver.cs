/*
 * Defaults to a reference to the data provider "LanviRaNumericRangeProviderSample" in the model,
 * or to null when no such object exists. True is returned in both cases, and no dependencies are
 * declared.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	internal class NumericRangeSetProviderResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			var kbObject = KBObject.Get(ResolverHelper.GetModel(properties), ObjClass.DataProvider, new QualifiedName("LanviRaNumericRangeProviderSample"));
			if (kbObject != null)
			{
				value = new KBObjectReference(kbObject);
			}
			else
			{
				value = null;
			}
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[0];
		}
	}
}
