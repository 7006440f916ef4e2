/*
 * Defines the transaction name property, whose default value comes from the entity security name
 * property. The base class builds a shared dependency list containing the security property's
 * name. The derived static constructor creates the single instance and extends that list with the
 * entity security name property's name. The default resolver reports this combined list.
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Linq;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.BL.Framework.ModelMetadata.WebPanel.Named.Events;
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class TransactionNamePropertyBase : LanviRa.Utils.Property<string>
    {
        private static readonly string[] baseDependencies;

        protected static string[] BaseDependencies
        {
            get
            {
                return baseDependencies;
            }
        }

        static TransactionNamePropertyBase()
        {
            baseDependencies = new string[] { SecurityProperty.Instance.Name };
        }
    }


    public class TransactionNameProperty : TransactionNamePropertyBase
    {
        private TransactionNameProperty()
        {
            DefaultResolver = new MyDefaultResolver();
        }

        static TransactionNameProperty()
        {
            Instance = new TransactionNameProperty();
            // BaseDependencies is copied into a new list before the append, so the base array
            // stays unchanged and the result holds the security name followed by the entity
            // security name.
            m_dependencies = new System.Collections.Generic.List<string>(BaseDependencies) {
        EntitySecurityNameProperty.Instance.Name}.ToArray();
        }

        private class MyDefaultResolver : IDefaultResolver
        {

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // A default is always reported, equal to whatever the entity security name
                // property yields for the same bag.
                value = EntitySecurityNameProperty.Instance.GetValue(properties);
                return true;
            }

            public string[] GetDependencies()
            {
                return m_dependencies;
            }
        }
    }
}
