/*
 * Abstract base for the PillProviderParameters property, which holds the parameter text passed to
 * the pill provider. It is visible only when the context proxy reports a pill provider. Its
 * default is a parameter list in the proxy's context, with empty text unless the item is outside a
 * collection and is based on a domain that has enum value pills. In that case the text is the
 * proxy's field value expression. Subclasses supply the proxy that reads the surrounding object.
 */
using Artech.Genexus.Common.Helpers;
using LanviRa.Utils;
using Artech.Common.Properties;
using System.Linq;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public abstract class PillProviderParametersProperty : Property<ObjectParametersType>
    {
        public const string PropertyName = "PillProviderParameters";

        protected PillProviderParametersProperty(IPillPropertiesContextProxy contextProxy)
            : base(PropertyName, "PillProviderParameters")
        {
            this.VisibleResolver = new LocalVisibleResolver(contextProxy);
            this.DefaultResolver = new LocalDefaultResolver(contextProxy);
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
                // The single dependency name equals PillProviderProperty.PropertyName, the value
                // this check reads through the proxy.
                return new string[] { "PillProvider" };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return contextProxy.GetPillProvider(properties) != null;
            }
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
                // An empty parameter value is built first so that every path returns a value.
                // Since value is never null afterwards, the method always returns true.
                value = new ObjectParametersType(new ParseableString(contextProxy.GetContext(properties), string.Empty));
                Domain basedOnDomain = contextProxy.GetBasedOnDomain(properties);
                // Example: a non-collection item based on a domain with enum value pills gets the
                // field value expression as its parameter text. A collection item, or a domain
                // without enum value pills, keeps the empty text.
                if (!contextProxy.IsInCollectionContext(properties) && basedOnDomain != null && Helpers.DataItemWithPillsHelper.HasEnumValuesPills(basedOnDomain))
                {
                    //For the domain it's filter by the field value.
                    value = new ObjectParametersType(new ParseableString(contextProxy.GetContext(properties), contextProxy.GetFieldValueExpression(properties)));
                }
                return value != null;
            }

            public string[] GetDependencies()
            {
                // The default depends on the based-on object, so its dependencies are the proxy's
                // based-on property names.
                return contextProxy.GetBasedOnPropertyNames().ToArray();
            }
        }
    }
}
