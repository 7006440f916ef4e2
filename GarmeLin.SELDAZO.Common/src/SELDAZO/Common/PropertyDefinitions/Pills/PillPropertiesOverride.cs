/*
 * Adapts the shared pill property definitions to pattern instance elements.
 * PillsPropertiesContextProxy is a stateless singleton that answers context queries for those base
 * definitions: which object an element is based on, what expression yields its field value, which
 * object it belongs to, and whether it holds a collection. Each of the four property subclasses
 * passes that proxy to its base class and exposes itself as a singleton. In turn, the proxy reads
 * conditional pills and the pill provider through the subclasses declared here.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using System.Collections.Generic;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.Pills
{
    internal class PillsPropertiesContextProxy : IPillPropertiesContextProxy
    {
        public static readonly PillsPropertiesContextProxy Instance = new PillsPropertiesContextProxy();

        private PillsPropertiesContextProxy()
        {
        }

        public ITypedObject GetBasedOnObject(IPropertyBag properties)
        {
            PatternInstanceElement patternElement = ResolversHelper.GetPatternElement(properties);
            // Prefers the basedOn reference and falls back to attribute; a null Attributes
            // collection yields null.
            return patternElement.Attributes?.GetPropertyValue<ITypedObject>("basedOn") ??
                   patternElement.Attributes?.GetPropertyValue<ITypedObject>("attribute");
        }

        public ConditionalPills GetConditionalPills(IPropertyBag properties)
        {
            // Resolves through this namespace's ConditionalPillsProperty, which is bound to this
            // same proxy.
            return ConditionalPillsProperty.Instance.GetValue(properties);
        }

        public IEnumerable<string> GetBasedOnPropertyNames()
        {
            // Lists the same two names, in the same order, that GetBasedOnObject reads.
            return new[]
            {
                "basedOn",
                "attribute"
            };
        }

        public string GetFieldValueExpression(IPropertyBag properties)
        {
            PatternInstanceElement patternElement = ResolversHelper.GetPatternElement(properties);

            // Variables and filter attributes are referenced by their name with an ampersand; for
            // example, the name Customer gives &Customer.
            if (patternElement.Type == "Variable" || patternElement.Type == "VariableInFormSection" || patternElement.Type == "FilterAttribute")
            {
                return $"&{patternElement.Attributes.GetPropertyValue<string>("name")}";
            }

            if (patternElement.Type == "Attribute")
            {
                if (patternElement.Parent?.Type == "Attributes")
                {
                    // An attribute inside an Attributes group whose owner has EditMode Inline maps
                    // to a grid variable name, so attribute CustomerId gives
                    // &CustomerId_InGridVariable. Any other attribute gives its plain name.
                    if (patternElement.Parent?.Parent?.Attributes.GetPropertyValue<string>("EditMode") ==
                        "Inline")
                    {
                        return $"&{patternElement.Attributes.GetPropertyValue<Attribute>("attribute").Name}_InGridVariable";
                    }
                }

                return patternElement.Attributes.GetPropertyValue<Attribute>("attribute").Name;
            }

            // Any other element type has no field expression.
            return null;
        }

        public KBObjectReference GetPillProvider(IPropertyBag properties)
        {
            return PillProviderProperty.Instance.GetValue(properties);
        }

        public KBObject GetContext(IPropertyBag properties)
        {
            return ResolversHelper.GetPatternElement(properties).Instance;
        }

        public bool IsInCollectionContext(IPropertyBag properties)
        {
            PatternInstanceElement patternElement = ResolversHelper.GetPatternElement(properties);

            // A filter attribute counts as a collection when its variable is marked as a
            // collection or its filter type is Collection.
            if (patternElement.Type == "FilterAttribute")
            {
                return VariableIsCollectionProperty.Instance.GetValue(patternElement.Attributes)
                       || Jalnora.SELDAZO.Common.PropertyDefinitions.FilterTypeProperty.Instance.GetValue(patternElement.Attributes) == Jalnora.SELDAZO.Common.FilterType.Collection;
            }

            // Variables need the collection flag; every other element type returns false.
            return (patternElement.Type == "Variable"
                    || patternElement.Type == "VariableInFormSection"
                )
                   && VariableIsCollectionProperty.Instance.GetValue(patternElement.Attributes);
        }
    }

    /// <summary>
    /// Binds the shared base definition to the proxy above; the other subclasses follow the same
    /// pattern.
    /// </summary>
    public class ConditionalPillsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPillsProperty
    {
        public static readonly ConditionalPillsProperty Instance = new ConditionalPillsProperty();

        private ConditionalPillsProperty() : base(PillsPropertiesContextProxy.Instance)
        {
        }
    }

    public class PillProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty
    {
        public static readonly PillProviderProperty Instance = new PillProviderProperty();

        private PillProviderProperty() : base(PillsPropertiesContextProxy.Instance)
        {
        }
    }

    public class PillProviderParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty
    {
        public static readonly PillProviderParametersProperty Instance = new PillProviderParametersProperty();

        private PillProviderParametersProperty() : base(PillsPropertiesContextProxy.Instance)
        {
        }
    }

    public class ShowPillsOnlyProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty
    {
        public static readonly ShowPillsOnlyProperty Instance = new ShowPillsOnlyProperty();

        private ShowPillsOnlyProperty()
            : base(PillsPropertiesContextProxy.Instance)
        {
        }
    }
}
