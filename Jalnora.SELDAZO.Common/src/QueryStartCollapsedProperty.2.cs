/*
 * Declares a boolean property that is visible only when a non-empty title is set and
 * QueryCollapsibleProperty is true. The static constructor creates the shared instance and lists
 * both properties' names as dependencies, matching the two values IsVisible reads.
 */
using Artech.Common.Properties;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryStartCollapsedProperty : Property<bool>
	{
		public static QueryStartCollapsedProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return nf; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryStartCollapsedProperty()
		{
			nf = new QueryStartCollapsedProperty();
			dependencies = new string[] { QueryTitleProperty.Instance.Name, QueryCollapsibleProperty.Instance.Name };
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// With a null or empty title the collapsible flag is never read and the result is
				// false.
				return !string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) && QueryCollapsibleProperty.Instance.GetValue(properties);
			}
		}
	}
}
