/*
 * Singleton transaction-name property whose default mirrors the entity security name. Its
 * dependency list is the base list extended with that property's name.
 */
using Artech.Common.Properties;
using System.Collections.Generic;
using Artech.Packages.Patterns.Providers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class TransactionNameProperty : TransactionNamePropertyBase
    {
        public new static readonly TransactionNameProperty Instance;
        private static readonly string[] m_dependencies;

        static TransactionNameProperty()
        {
            Instance = new TransactionNameProperty();
            
            // Copies the base array into a new list before appending, so the shared base array
            // itself is left unchanged.
            m_dependencies = new List<string>(TransactionNamePropertyBase.BaseDependencies)
            {
                EntitySecurityNameProperty.Instance.Name
            }.ToArray();
        }

        private TransactionNameProperty()
        {
            // Replaces the default resolver so the default follows the entity security name.
            this.DefaultResolver = new MyDefaultResolver();
        }
        
        private class MyDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Whatever the entity security name holds, including null or empty, becomes this
                // default.
                value = EntitySecurityNameProperty.Instance.GetValue(properties);
                return true;
            }

            public string[] GetDependencies()
            {                
                // Read at call time, so it is already filled even though `Instance` was
                // constructed before this field was assigned.
                return m_dependencies;
            }
        }
    }
}
