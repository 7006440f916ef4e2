/*
 * Supplies a string property that defaults to the Description of the object selected through
 * QueryObjectProperty, alongside QueryCodeProperty, which uses the Name. The static constructor
 * creates the shared instance and stores the object property's name as the dependency returned by
 * the nested resolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryTitleProperty : Property<string>
	{
		public static QueryTitleProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ni; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryTitleProperty()
		{
			ni = new QueryTitleProperty();
			dependencies = new string[] { QueryObjectProperty.Instance.Name };
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Yields the Description when a reference is set and null otherwise, returning
				// true in both cases.
				KBObjectReference reference = QueryObjectProperty.Instance.GetValue(properties);
				while (reference != null)
				{
					value = reference.GetKBObject(ResolverHelper.GetModel(properties)).Description;
					return true;
				}
				value = null;
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
