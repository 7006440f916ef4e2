/*
 * Registers the EntitySecurityName property under the item\K2B Tools category as a singleton that
 * has a default resolver. The static constructor builds Instance and then fills the shared
 * _dependencies array: Transaction, Entity, Model and the security-transaction property's name.
 */
using Artech.Common.Properties;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public partial class EntitySecurityNameTrnProperty : EntitySecurityNamePropertyBase
    {
        public static EntitySecurityNameTrnProperty Instance { get; }
        
        static EntitySecurityNameTrnProperty()
        {
            Instance = new EntitySecurityNameTrnProperty();

            // This is assigned after Instance is constructed, which works because the resolver
            // reads the array only when GetDependencies is called.
            _dependencies = new string[]
            {
                "Transaction",
                "Entity",
                "Model",
                SecurityTrnProperty.Instance.Name
            };
        }

        protected EntitySecurityNameTrnProperty()
            : base("item\\K2B Tools", "EntitySecurityName")
        {
            DefaultResolver = new LocalDefaultResolver();
        }

        protected class LocalDefaultResolver : IDefaultResolver
        {
            public virtual string[] GetDependencies()
            {
                return _dependencies;
            }

            public LocalDefaultResolver()
            {
            }
        }
    }
}
