/*
 * Attribute that ties a property to an IReadOnlyResolver type and checks that type when the
 * attribute is built.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyResolverAttribute : Attribute
    {
        private readonly Type _ReadOnlyResolverType;

        public ReadOnlyResolverAttribute(Type readOnlyResolverType)
        {
            // A type not assignable to IReadOnlyResolver throws SELDAZOObjectDesignerException, so
            // ResolverType never holds a type that fails the check.
            if (typeof(IReadOnlyResolver).IsAssignableFrom(readOnlyResolverType))
            {
                _ReadOnlyResolverType = readOnlyResolverType;
            }
            else
            {
                throw new SELDAZOObjectDesignerException("Type " + readOnlyResolverType.AssemblyQualifiedName + " is not IReadOnlyResolver");
            }
        }
        /// <summary>
        /// Only the type is returned, and creating a resolver from it is left to the caller.
        /// </summary>
        public Type ResolverType
        {
            get { return _ReadOnlyResolverType; }
        }
    }
}
