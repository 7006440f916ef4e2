/*
 * Defines a string property whose default comes from the object found in the property bag. That
 * default is the object's EntitySecurityName value, or the object's Name when it is an Entity.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Common.Properties.Descriptors;

namespace Jalnora.SELDAZO.Common
{
	public class EntityNameProperty : Property<string>
	{
		private static EntityNameProperty m_instance = new EntityNameProperty();
		private static string[] m_dependencies = new string[] { "gxobject" };

		public static EntityNameProperty Instance
		{
			get { return m_instance; }
		}

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return m_dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;

				// With no object, value stays null and the method returns false.
				KBObject obj = ResolverHelper.GetObject(properties);
				if (obj != null)
				{
					value = obj.GetPropertyValue<string>("EntitySecurityName");
					// An empty but non-null security name is kept and does not fall back to the
					// entity name.
					if (value == null)
					{
						Entity ent = obj as Entity;
						if (ent != null)
						{
							value = ent.Name;
						}
					}
				}

				// Reports whether a default was found; false when the object has no security name
				// and is not an Entity.
				return value != null;
			}
		}
	}
}
