/*
 * Defines a string property with one shared instance, whose default resolver derives the value
 * from the object in the property bag: its EntitySecurityName value first, else its name.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.Common
{
	public class EntityNameProperty : Property<string>
	{
		private static readonly EntityNameProperty instance;
		private static readonly string[] dependencies;

		public static EntityNameProperty Instance { get { return instance; } }

		static EntityNameProperty()
		{
			instance = new EntityNameProperty();
			// Reported by the default resolver as the only property its default depends on.
			dependencies = new string[]{"gxobject"};
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				KBObject kbObject = (KBObject)ResolverHelper.GetObject(properties);
				value = null;
				if(kbObject!=null)
				{
					value = kbObject.GetPropertyValue<string>("EntitySecurityName");
				}
				// Falls back to the object's name only when EntitySecurityName gave null; an empty
				// string is kept. With no object, value stays null and the resolver returns false.
				if(value==null && kbObject!=null)
				{
					value = kbObject.Name;
				}
				return value!=null;
			}
		}
	}
}
