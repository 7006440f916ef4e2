/*
 * Resolves the default transaction security name as the name of the transaction related to the
 * owning element's parent. When no transaction is found, value is null and GetDefaultValue returns
 * false.
 */
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	public class BusinessAnalysisTransactionSecurityNameResolver : IDefaultResolver, IResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The lookup starts from the element's parent, not the element itself, and the casts
			// throw if properties is not a PropertyManager owned by
			// PatternInstanceElementAttributes.
			Transaction relatedTransaction = ResolversBasicFunctions.FindRelatedTransaction(((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent);
			if (relatedTransaction != null)
			{
				value = relatedTransaction.Name;
			}
			else
			{
				value = null;
			}
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDependencies()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BusinessAnalysisTransactionSecurityNameResolver()
		{
		}
	}
}
