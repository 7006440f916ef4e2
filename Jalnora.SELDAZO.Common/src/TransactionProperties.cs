/*
 * Defines two string properties, each held as one static instance that its static constructor
 * creates through a private constructor setting the property name. EntityName also gets a default
 * resolver: it lists gxobject as its dependency, finds the owning KB object, and uses that
 * object's EntitySecurityName as the default, or its Name when that is null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class TransactioNameProperty : Property<string>
	{
		private static TransactioNameProperty s_instance;

		public static TransactioNameProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}
		private TransactioNameProperty() : base("TransactionName")
		{
		}

		static TransactioNameProperty()
		{
			s_instance = new TransactioNameProperty();
		}
	}

	public class EntityNameProperty : Property<string>
	{
		private static EntityNameProperty s_instance;

		private static string[] s_dependencies;

		public static EntityNameProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}
		private EntityNameProperty() : base("EntityName")
		{
			DefaultResolver = new LocalDefaultResolver();
		}

		static EntityNameProperty()
		{
			s_instance = new EntityNameProperty();
			s_dependencies = new string[] { "gxobject" };
		}
		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			public string[] GetDependencies()
			{
				// Returns the shared array, so the dependency list is set once in the static
				// constructor.
				return s_dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				KBObject kBObject = ResolverHelper.GetObject(properties);
				if (kBObject != null)
				{
					value = kBObject.GetPropertyValue<string>("EntitySecurityName");
					if (value == null)
					{
						value = kBObject.Name;
					}
				}
				// When no object is found, value stays null and false is returned, so no default
				// is reported.
				return value != null;
			}
		}
	}
}
