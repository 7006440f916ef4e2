/*
 * Defines the shared title property in the component definition category. Its default is the
 * Description of the query referenced by QueryObjectProperty, and a non-empty-string resolver
 * validates it. QueryCollapsibleProperty and QueryStartCollapsedProperty show their flags only
 * while this value is non-empty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryTitleProperty : Property<string>
	{
		public static PropDefinition PropertyDefinition => Instance.Definition;

		protected QueryTitleProperty() : base("title", "Title")
		{
			Category = PropertyNames.ComponentDefinitionCategory;
			DefaultResolver = new LocalDefaultResolver();
			ValidResolver = new NotEmptyStringPropertyValidResolver(dependencies);
		}

		public static QueryTitleProperty Instance { get; } = new QueryTitleProperty();

		static string[] dependencies = new[] { QueryObjectProperty.Instance.Name };
		class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// With no query reference the default stays null, yet the method still returns
				// true.
				value = null;
				KBObjectReference myPanelReference = QueryObjectProperty.Instance.GetValue(properties);
				if (myPanelReference != null)
				{
					// Takes Description here, where QueryCodeProperty takes the Name of the same
					// object.
					value = myPanelReference.GetKBObject(ResolverHelper.GetModel(properties)).Description;
				}

				return true;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
