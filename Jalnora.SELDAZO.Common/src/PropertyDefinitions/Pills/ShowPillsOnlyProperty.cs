/*
 * Abstract base for the ShowPillsOnly boolean property, driven by a context proxy that subclasses
 * provide. Its default is true exactly when the based-on domain is enumerated. It is shown when a
 * pill provider is set or when at least one conditional pill exists. The default and the
 * visibility check depend on different properties: the based-on names for the default, and
 * ConditionalPills and PillProvider for visibility.
 */
using System.ComponentModel;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public abstract class ShowPillsOnlyProperty : Property<bool>
    {
        public const string PropertyName = "ShowPillsOnly";

        protected ShowPillsOnlyProperty(IPillPropertiesContextProxy contextProxy) : base(PropertyName)
        {
            this.Description = Messages.ShowPillsOnlyPropertyDescription;
            this.DefaultResolver = new LocalDefaultResolver(contextProxy);
            this.VisibleResolver = new LocalVisibleResolver(contextProxy);
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            private readonly IPillPropertiesContextProxy contextProxy;
            public LocalDefaultResolver(IPillPropertiesContextProxy contextProxy)
            {
                this.contextProxy = contextProxy;
            }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                Domain basedOnDomain = contextProxy.GetBasedOnDomain(properties);
                // Example: an enumerated domain gives true, while a non-enumerated domain or no
                // domain at all gives false. Returning true means a default is always supplied.
                value = basedOnDomain?.IsEnumerated ?? false;
                return true;
            }

            public string[] GetDependencies()
            {
                // The default reads only the based-on domain, so its dependencies are the proxy's
                // based-on property names.
                return contextProxy.GetBasedOnPropertyNames().ToArray();
            }
        }

        private class LocalVisibleResolver : IVisibleResolver
        {
            private readonly IPillPropertiesContextProxy contextProxy;
            public LocalVisibleResolver(IPillPropertiesContextProxy contextProxy)
            {
                this.contextProxy = contextProxy;
            }

            public string[] GetDependencies()
            {
                // These names match ConditionalPillsProperty.PropertyName and
                // PillProviderProperty.PropertyName, the two values IsVisible reads.
                return new string[] { "ConditionalPills", "PillProvider" };
            }

            public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
            {
                bool hasPillProvider = contextProxy.GetPillProvider(properties) != null;
                if (!hasPillProvider)
                {
                    ConditionalPills conditionalPills = contextProxy.GetConditionalPills(properties);
                    // Without a provider, a null ConditionalPills or an empty Pills list hides the
                    // property. One or more pills show it.
                    return conditionalPills != null && conditionalPills.Pills.Any();
                }
                return true;
            }
        }
    }
}
