/*
 * Resolves the default entity security name from the EntitySecurityName property of the
 * transaction related to the owning element's parent. It reports success only when a non-null
 * value was found.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	public class BusinessAnalysisEntitySecurityNameResolver : IDefaultResolver, IResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// The casts require properties to be a PropertyManager whose Owner is a
			// PatternInstanceElementAttributes; anything else throws InvalidCastException.
			Transaction relatedTransaction = ResolversBasicFunctions.FindRelatedTransaction(((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent);
			value = null;
			if (relatedTransaction != null)
			{
				value = relatedTransaction.GetPropertyValue<string>("EntitySecurityName");
			}
			// A transaction whose EntitySecurityName is null also yields false.
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetDependencies()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BusinessAnalysisEntitySecurityNameResolver()
		{
		}
	}
}
