/*
 * Singleton boolean property marking whether security applies, with a shared resolver that makes
 * other properties visible only while it is true.
 */
using System.ComponentModel;
using Artech.Common.Framework.Design;
using Artech.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Providers;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class SecurityProperty : SecurityPropertyBase
    {
        /// <summary>
        /// These static fields use `new` to hide the base class members that have the same names.
        /// </summary>
        public new static readonly SecurityProperty Instance;
        public readonly new static string[] Dependencies;
        public readonly new static IVisibleResolver VisibleWhenHasSecurity;

        static SecurityProperty()
        {
            // `Instance` must be created before `Dependencies`, because that array reads
            // `Instance.Name`.
            Instance = new SecurityProperty();
            Dependencies = new string[] { Instance.Name };
            VisibleWhenHasSecurity = new VisibleWhenHasSecurityResolver();
        }

        private SecurityProperty()
        {
            // Security is off until it is set.
            DefaultValue = false;
        }

        private class VisibleWhenHasSecurityResolver : IVisibleResolver
        {
            public bool IsVisible(IPropertyBag properties)
            {
                // Reads this property's own value from the bag, so dependent properties appear
                // only when it is true.
                return Instance.GetValue(properties);
            }

            public string[] GetDependencies()
            {
                return Dependencies;
            }
        }
    }
}
