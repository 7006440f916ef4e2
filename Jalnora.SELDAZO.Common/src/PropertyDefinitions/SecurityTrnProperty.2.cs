/*
 * Singleton security flag for transactions. It follows the same pattern as the general security
 * property but uses its own category and a default of true.
 */
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Design;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class SecurityTrnProperty : SecurityPropertyBase
    {
        public new static readonly SecurityTrnProperty Instance;
        public readonly new static string[] Dependencies;
        public readonly new static IVisibleResolver VisibleWhenHasSecurity;

        static SecurityTrnProperty()
        {
            // `Instance` is built first so that `Dependencies` can take its name.
            Instance = new SecurityTrnProperty();
            Dependencies = new string[] { Instance.Name };
            VisibleWhenHasSecurity = new MyVisibleResolver();
        }

        /// <summary>
        /// Passes the @"item\K2B Tools" path instead of the base default path.
        /// </summary>
        private SecurityTrnProperty() : base(@"item\K2B Tools")
        {
            // Unlike the general security flag, this one is on until it is cleared.
            DefaultValue = true;
        }

        private class MyVisibleResolver : IVisibleResolver
        {
            public bool IsVisible(IPropertyBag properties)
            {
                // Visible only while this transaction flag is true.
                return Instance.GetValue(properties);
            }

            public string[] GetDependencies()
            {
                return Dependencies;
            }
        }
    }
}
