/*
 * Supplies a default value for a pattern property by copying the owning element's "entityName"
 * attribute as a string, and names that attribute as its one dependency.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	public class TransactionSecurityNameResolver : IDefaultResolver, IResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Expects the bag to be a PropertyManager whose Owner is a
			// PatternInstanceElementAttributes.
			PatternInstanceElementAttributes attr = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			// With no "entityName" attribute there is no default, so the method reports false.
			if (null == attr.Element.Attributes["entityName"])
			{
				value = null;
				return false;
			}
			value = attr.Element.Attributes["entityName"].ToString();
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDependencies()
		{
			return new string[] { "entityName" };
		}
	}
}
