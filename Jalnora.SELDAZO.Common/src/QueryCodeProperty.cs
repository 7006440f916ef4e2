/*
 * Defines the shared code property in the component definition category. It defaults to the Name
 * of the query referenced by QueryObjectProperty and is validated as a non-empty string. Both its
 * default resolver and its valid resolver depend on the query property.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryCodeProperty : Property<string>
	{
		public static PropDefinition PropertyDefinition => Instance.Definition;

		protected QueryCodeProperty() : base("code", "Code")
		{
			Category = PropertyNames.ComponentDefinitionCategory;
			DefaultResolver = new LocalDefaultResolver();
			ValidResolver = new NotEmptyStringPropertyValidResolver(dependencies);
		}

		/// <summary>
		/// This static field is initialized before Instance, so the constructor's valid resolver
		/// receives the query dependency.
		/// </summary>
		static string[] dependencies = new[] { QueryObjectProperty.Instance.Name };

		public static QueryCodeProperty Instance { get; } = new QueryCodeProperty();
		class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// With no query referenced the default stays null, yet the method still returns
				// true.
				value = null;
				KBObjectReference myPanelReference = QueryObjectProperty.Instance.GetValue(properties);
				if (myPanelReference != null)
				{
					value = myPanelReference.GetKBObject(ResolverHelper.GetModel(properties)).Name;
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
