/*
 * Supplies the default for a string entity-name property from the knowledge-base object in the
 * property bag. It uses the object's EntitySecurityName property when that is set and the object's
 * Name otherwise. The resolver names gxobject as the property it depends on.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class EntityNameProperty : Property<string>
	{
		public static EntityNameProperty Instance { get; } = new EntityNameProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;

		static EntityNameProperty()
		{
			dependencies = new string[] { "gxobject" };
		}

		#region Local class

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies() => dependencies;

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				// When the bag holds no object, value stays null and the method returns false.
				KBObject kbo = ResolverHelper.GetObject(properties);
				if (kbo != null)
				{
					// The casts require the object to be both a PropertiesObject and an Entity; if
					// it is not, a cast throws.
					value = ((PropertiesObject)kbo).GetPropertyValue<string>("EntitySecurityName");
					if (value == null)
					{
						value = ((Entity)kbo).Name;
					}
				}
				return value != null;
			}
		}
		#endregion
	}
}
