/*
 * Defines a string property with one shared instance and a nested default resolver that depends on
 * the "gxobject" property. The resolver gets the current object from the property bag and prefers
 * that object's "EntitySecurityName" value. If that value is null, it uses the object's name, read
 * after casting the object to Entity. A default is reported only when one of these gives a
 * non-null value.
 */
using Artech.Common;
using Artech.Common.Properties;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

using LanviRa.Utils;
using LanviRaResources = LanviRa.Resources.Resources;


namespace Jalnora.SELDAZO.Common
{
    public class EntityNameProperty : Property<string>
    {
        public static EntityNameProperty Instance { get; } = new EntityNameProperty();

        static readonly string[] dependencies = new string[] { "gxobject" };

        private class LocalDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies() => EntityNameProperty.dependencies;

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBObject currentObject = ResolverHelper.GetObject(properties);

                // With no current object, value stays null and the method returns false.
                value = null;
                if (currentObject != null)
                {
                    value = currentObject.GetPropertyValue<string>("EntitySecurityName");
                    if (value == null)
                        value = ((Entity)currentObject).Name;
                }

                return (value != null);
            }
        }
    }
}
