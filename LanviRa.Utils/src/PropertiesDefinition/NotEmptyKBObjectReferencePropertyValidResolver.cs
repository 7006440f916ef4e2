/*
 * Validates object-reference properties, treating a value as valid only when it names a real
 * object. The dependency list is supplied by the caller and returned as given.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class NotEmptyKBObjectReferencePropertyValidResolver : IValidResolver
    {
        string[] dependencies;
        public NotEmptyKBObjectReferencePropertyValidResolver(string[] dependencies)
        {
            this.dependencies = dependencies;
        }
        public string[] GetDependencies()
        {
            return dependencies;
        }

        public bool IsValid(IPropertyBag propertyBag, object value)
        {
            // Null and KBObjectReference.None are invalid. Any other value is cast to
            // KBObjectReference, so a value of another type throws instead of returning false.
            return value != null && !KBObjectReference.IsNone((KBObjectReference)value);
        }
    }
}
