/*
 * Defines the entity security name property for this view, defaulting it to the name of the KB
 * object that owns the current designer part. The resolver is created once per property instance
 * and reports no dependencies.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class EntitySecurityNamePropertyBAV : EntitySecurityNameProperty
    {
        protected EntitySecurityNamePropertyBAV() : base()
        {
            DefaultResolver = new MyDefaultResolver();
        }


        public static EntitySecurityNamePropertyBAV Instance { get; } = new EntitySecurityNamePropertyBAV();
        /// <summary>
        /// One empty array shared by every resolver so no new array is built per call.
        /// </summary>
        static readonly string[] _dependencies = new string[0];
        protected class MyDefaultResolver : IDefaultResolver
        {
            public virtual bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Null when the owner node or its KB object is missing; then false is returned and
                // no default is given.
                value = ObjectDesignerResolverHelper.GetOwnerNode(properties)?.FormDesignerPart.KBObject?.Name;
                return value != null;
            }

            public virtual string[] GetDependencies()
            {
                return _dependencies;
            }
        }
    }
}
