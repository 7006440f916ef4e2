/*
 * Declares a boolean property that is shown only while QueryTitleProperty holds non-empty text.
 * The static constructor creates the shared instance and records the title property's name, which
 * the nested visibility resolver reports as its dependency.
 */
using Artech.Common.Properties;
using System.Runtime.CompilerServices;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryCollapsibleProperty : Property<bool>
	{
		public static QueryCollapsibleProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return nh; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryCollapsibleProperty()
		{
			nh = new QueryCollapsibleProperty();
			dependencies = new string[] { QueryTitleProperty.Instance.Name };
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
				// Null and the empty string both hide the property, so a title of "" makes
				// IsVisible return false.
				return QueryTitleProperty.Instance.GetValue(properties) != null && QueryTitleProperty.Instance.GetValue(properties) != "";
			}
		}
	}
}
