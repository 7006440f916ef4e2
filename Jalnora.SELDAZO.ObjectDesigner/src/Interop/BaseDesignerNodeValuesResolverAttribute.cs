/*
 * Attribute that names an IValuesResolver type for a property and builds a new resolver from it
 * each time Resolver is read.
 */
using Artech.Common.Properties;
using System;
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseDesignerNodeValuesResolverAttribute : Attribute
    {
        private readonly Type m_resolverType;

        /// <summary>
        /// The parameterless form leaves the type null, so Resolver then returns null.
        /// </summary>
        public BaseDesignerNodeValuesResolverAttribute() { }
        public BaseDesignerNodeValuesResolverAttribute(Type type)
            : this()
        {
            m_resolverType = type;
        }
        public IValuesResolver Resolver
        {
            get
            {
                if (m_resolverType != null)
                {
                    // A type that does not implement IValuesResolver yields null through the as
                    // cast, and a type without a public parameterless constructor throws here.
                    return Activator.CreateInstance(m_resolverType) as IValuesResolver;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
