/*
 * Supplies a property description either as a fixed string or by reflection from a public static
 * string property of a resource type, looked up on every call to GetPropertyDescription.
 */
using System;
using System.Reflection;
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DescriptionHelperAttribute : Attribute
    {
        private readonly string m_constantMessage;
        private readonly Type m_resourceType;
        private readonly string m_messageKey;

        public DescriptionHelperAttribute(string constantMessage)
        {
            m_constantMessage = constantMessage;
            m_resourceType = null;
            m_messageKey = null;
        }
        public DescriptionHelperAttribute(Type resourceType, string messageKey)
        {
            m_constantMessage = null;
            m_resourceType = resourceType;
            m_messageKey = messageKey;
        }

        public string GetPropertyDescription()
        {
            // A non-empty constant wins. An empty constant falls through to the resource branch,
            // but that constructor left the resource fields null, so the result is string.Empty.
            if (!string.IsNullOrEmpty(m_constantMessage))
            {
                return m_constantMessage;
            }
            else if (m_resourceType!=null && !string.IsNullOrEmpty(m_messageKey))
            {
                // Only public static properties are found, and the key must match the property
                // name exactly, since no IgnoreCase flag is given.
                PropertyInfo propInfo = m_resourceType.GetProperty(
                    m_messageKey, BindingFlags.Static | BindingFlags.Public);
                if (propInfo == null)
                {
                    // A missing or non-string property throws rather than returning empty, so a
                    // wrong key shows up the first time the description is read.
                    throw new InvalidOperationException(
                        "Resource type " + m_resourceType.AssemblyQualifiedName + 
                        " does not have property " + m_messageKey);
                }
                if (propInfo.PropertyType != typeof(string))
                {
                    throw new InvalidOperationException(
                        "Resource property " + m_messageKey + " in type " + 
                        m_resourceType.AssemblyQualifiedName + " is not string type");
                }
                // The target is null because the property is static.
                return (string)propInfo.GetValue(null, null);
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
