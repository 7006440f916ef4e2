/*
 * Attaches a resolver type to a property, at most one per property; the type is fixed at
 * construction and returned unchanged through ResolverType.
 */
using System;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class DefaultResolverAttribute : Attribute
	{
		readonly Type _DefaultResolverType;

        public DefaultResolverAttribute(Type defaultResolverType)
        {
                // The type is stored without checking which interface it implements.
                _DefaultResolverType = defaultResolverType;
        }

		/// <summary>
		/// Returns null only if null was passed in; nothing here creates an instance of the type.
		/// </summary>
		public Type ResolverType
		{
			get { return _DefaultResolverType; }
		}
	}
}
