/*
 * Marks a designer node property whose read-only state is computed in code from the listed
 * dependency properties, inherited by subclasses.
 */
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeReadonlyResolverAttribute : Attribute
    {
        private readonly string[] _propertiesDependencies;

        public BaseDesignerNodeReadonlyResolverAttribute(string propertiesDependencies)
        {
            // A null argument leaves PropertiesDependencies null; otherwise "A:B" splits into
            // ["A", "B"].
            _propertiesDependencies = propertiesDependencies != null ? propertiesDependencies.Split(':') : null; 
        }

        public string[] PropertiesDependencies
        {
            get { return _propertiesDependencies; }
        }
    }
}
