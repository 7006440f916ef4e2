/*
 * Marks a designer node property whose validity is computed in code from other properties, given
 * as one colon-separated string.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeValidResolverAttribute : Attribute
    {
        private readonly string[] _propertiesDependencies;

        public BaseDesignerNodeValidResolverAttribute(string propertiesDependencies)
        {
            // There is no null check here, so a dependency string is required; "A:B" yields ["A",
            // "B"].
            _propertiesDependencies = propertiesDependencies.Split(':');
        }

        public string[] PropertiesDependencies
        {
            get { return _propertiesDependencies; }
        }
    }
}
