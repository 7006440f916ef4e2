/*
 * Provides one shared string property and a nested default resolver that takes its value from the
 * knowledge base object that owns the property bag.
 */
#region Using Directives

using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;

#endregion

namespace Jalnora.SELDAZO.Common
{
	public class EntityNameProperty : Property<string>
	{
		#region Static

		private static EntityNameProperty s_instance;

		private static string[] dependencies;

		public static new EntityNameProperty Instance
		{
			get { return EntityNameProperty.s_instance; }
		}

		static EntityNameProperty()
		{
			s_instance = new EntityNameProperty();
			dependencies = new string[] { "gxobject" };
        }

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;

				KBObject kbObject = (KBObject)ResolverHelper.GetObject(properties);
				if(kbObject != null)
				{
					// Prefers the object's EntitySecurityName property and uses its Name only when
					// that is null; if no object is found, or both are null, value stays null and
					// false is returned.
					value = kbObject.GetPropertyValue<string>("EntitySecurityName");

					if(value == null)
					{
						value = kbObject.Name;
					}
				}
				return value != null;
			}
		}

		#endregion
	}
}
