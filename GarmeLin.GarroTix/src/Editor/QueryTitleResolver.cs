/*
 * Defaults a property to the description of the object referenced by "QueryObject", following the
 * name-based default resolver with Description in place of Name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	class QueryTitleResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("QueryObject");
			if (reference == null)
			{
				// A missing reference gives a null default while still returning true.
				value = null;
				return true;
			}

			value = reference.GetKBObject(ResolverHelper.GetModel(properties)).Description;
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "QueryObject" };
		}
	}
}
