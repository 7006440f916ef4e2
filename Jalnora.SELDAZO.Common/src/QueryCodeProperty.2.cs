/*
 * Supplies a string property that defaults to the Name of the object selected through
 * QueryObjectProperty. The static constructor creates the shared instance and stores that
 * property's name as the sole dependency, which the nested resolver hands back from
 * GetDependencies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryCodeProperty : Property<string>
	{
		public static QueryCodeProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return nj; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryCodeProperty()
		{
			nj = new QueryCodeProperty();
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
				// Returns true on both paths: the referenced object's Name when a reference is
				// set, null otherwise.
				KBObjectReference reference = QueryObjectProperty.Instance.GetValue(properties);
				while (reference != null)
				{
					value = reference.GetKBObject(ResolverHelper.GetModel(properties)).Name;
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
