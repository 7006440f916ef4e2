/*
 * Attribute that holds, as a colon-separated string, the names of the properties that a property's
 * visibility depends on.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeVisibleResolverAttribute : Attribute
    {
        private readonly string[] _propertiesDependencies;

        public BaseDesignerNodeVisibleResolverAttribute() : this(string.Empty) { }
        public BaseDesignerNodeVisibleResolverAttribute(string propertiesDependencies)
        {
            // Split keeps empty entries, so the default empty string gives a one-element array
            // holding an empty string, while "A:B" gives two names.
            _propertiesDependencies = propertiesDependencies.Split(':');
        }
        public string[] PropertiesDependencies
        {
            get { return _propertiesDependencies; }
        }
    }
}
