/*
 * Provides one shared string property whose default comes from a nested resolver. The resolver
 * looks up the object behind the property bag and takes its EntitySecurityName property, falling
 * back to the entity's own name when that value is null.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Common;

namespace Jalnora.SELDAZO.Common
{
	public class EntityNameProperty : Property<string>
	{
		private static readonly EntityNameProperty s_instance;
		private static readonly string[] dependencies;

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

		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			/// <summary>
			/// Declares the gxobject property as the input this default is computed from.
			/// </summary>
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				var KBObject = Genexus.Common.Resolvers.ResolverHelper.GetObject(properties);
				// When no object is found, value stays null and the method returns false, so no
				// default is given.
				if (KBObject != null)
				{
					// Both casts throw if the object is not of the expected type.
					value = ((PropertiesObject)KBObject).GetPropertyValue<string>("EntitySecurityName");
					if (value == null)
						value = ((Udm.Framework.Entity)KBObject).Name;
				}
				return value != null;
			}
		}

		static EntityNameProperty()
		{
			s_instance = new EntityNameProperty();
			dependencies = new string[] { "gxobject" };
		}
	}
}
