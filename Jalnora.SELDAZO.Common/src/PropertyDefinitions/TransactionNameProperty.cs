/*
 * Defines the transaction name property used by security. It is visible only while Security is on.
 * When it is not set, its value defaults to the entity security name. The base supplies the name,
 * category and visibility, and exposes the Security dependency. The concrete singleton adds the
 * entity security name to that dependency list.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class TransactionNamePropertyBase : Property<string>
    {
        public const string Identifier = "transactionName";
        protected TransactionNamePropertyBase() : base(Identifier, "Transaction name")
        {
            Category = @"item\Security";
            Description = "Transaction name";
            VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
        }

        /// <summary>
        /// Lets subclasses build on the Security dependency without repeating it.
        /// </summary>
        protected static string[] BaseDependencies { get; } = new[] {SecurityProperty.Instance.Name};
    }

    

    public class TransactionNameProperty : TransactionNamePropertyBase
    {
        public static readonly TransactionNameProperty Instance;
        private TransactionNameProperty()
        {
            DefaultResolver = new MyDefaultResolver();
        }

        private static string[] m_dependencies;

        /// <summary>
        /// The static constructor sets Instance first and then the dependency array. The resolver
        /// is only asked for dependencies after construction, so m_dependencies is set by then.
        /// </summary>
        static TransactionNameProperty()
        {
            Instance = new TransactionNameProperty();
            // Copies the base list and adds the entity security name. For example, Security
            // followed by the entity security name gives a two-entry array.
            m_dependencies = new List<string>(BaseDependencies) {EntitySecurityNameProperty.Instance.Name}.ToArray();
        }

        private class MyDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Uses whatever the entity security name currently resolves to, so changing that
                // name changes this default as long as no explicit value is set.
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
