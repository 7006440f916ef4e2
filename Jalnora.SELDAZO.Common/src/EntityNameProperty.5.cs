/*
 * Supplies a shared string property for an entity name, whose default is taken from the object
 * behind the property bag; the static constructor builds the instance and the dependency list that
 * the nested resolver reports.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.LanviRa.Utils;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common
{
	public partial class EntityNameProperty : LanviRa.Utils.Property<string>
	{
		public static EntityNameProperty Instance { get { return iv; } }
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

	    static EntityNameProperty()
	    {
	        iv = new EntityNameProperty();
	        dependencies = new string [] {"gxobject"};
	    }

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return EntityNameProperty.dependencies;
			}

			/// <summary>
			/// Returns false with a null value when the bag yields no object; otherwise prefers
			/// EntitySecurityName and uses the entity's Name only when that property is null.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				string ret = null;
				KBObject kb = ResolverHelper.GetObject(properties);

				if (kb != null)
				{
					ret = ((PropertiesObject)kb).GetPropertyValue<string>("EntitySecurityName");
					if (ret == null)
					{
						ret = ((Entity)kb).Name;
					}
				}

				value = ret;
				return value != null;
			}
		}
	}
}
