/*
 * Marks a designer node property whose default value is resolved in code, optionally naming the
 * other properties that default depends on; subclasses of the node type inherit the mark.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeDefaultValueResolverAttribute : Attribute
    {
        private readonly string[] _propertiesDependencies;

        /// <summary>
        /// A default that depends on no other property: PropertiesDependencies is null.
        /// </summary>
        public BaseDesignerNodeDefaultValueResolverAttribute() : this(null)
        {
        }

        public BaseDesignerNodeDefaultValueResolverAttribute(string propertiesDependencies)
        {
            // Dependencies arrive as one colon-separated string, so "Width:Height" becomes
            // ["Width", "Height"] and a name with no colon gives a one-element array.
            _propertiesDependencies = propertiesDependencies != null ? propertiesDependencies.Split(':') : null;
        }

        public string[] PropertiesDependencies
        {
            get { return _propertiesDependencies; }
        }
    }
}
