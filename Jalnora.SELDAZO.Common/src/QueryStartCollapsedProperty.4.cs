/*
 * Defines a boolean property that is shown only when the query has a title and is collapsible.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class QueryStartCollapsedProperty : Property<bool>
	{
		private static QueryStartCollapsedProperty m_instance = new QueryStartCollapsedProperty();
		/// <summary>
		/// Holds the names of the two properties IsVisible reads.
		/// </summary>
		private static string[] m_dependencies = new string[] { QueryTitleProperty.Instance.Name, QueryCollapsibleProperty.Instance.Name };

		public static QueryStartCollapsedProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return m_dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Title "Sales" with collapsible true gives visible. An empty or null title hides
				// it whatever the collapsible value is.
				return !string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) && QueryCollapsibleProperty.Instance.GetValue(properties);
			}
		}
	}

}
