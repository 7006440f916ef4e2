/*
 * Defaults a property to the name of the knowledge base object referenced by "QueryObject", and
 * declares "QueryObject" as its only dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
	class QueryCodeResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("QueryObject");
			// With no query selected, the default is null, and it still counts as resolved by
			// returning true.
			if (reference == null)
			{
				value = null;
				return true;
			}

			value = reference.GetKBObject(ResolverHelper.GetModel(properties)).Name;
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[] { "QueryObject" };
		}
	}
}
