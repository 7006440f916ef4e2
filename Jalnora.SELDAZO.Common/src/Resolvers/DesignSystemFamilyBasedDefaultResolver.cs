/*
 * Generic resolver that returns, as a default, the value mapped to the model's design system
 * family. Families that lack an entry fall back along the chain kept by
 * ValueForDesignSystemFamilyResolverHelper.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    public class DesignSystemFamilyBasedDefaultResolver<T> : IDefaultResolver
    {
        private readonly Dictionary<DesignSystemFamily, T> _values;

        public DesignSystemFamilyBasedDefaultResolver(Dictionary<DesignSystemFamily, T> values)
        {
            _values = values;
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;

            var model = ResolverHelper.GetModel(properties);
            if(model != null)
            {
                value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, _values);

                // With a model, false is returned when the chain yields no value; without a model
                // the value stays null yet true is returned.
                return value != null;
            }

            return true;
        }

        private readonly string[] _dependencies = new string[] { "Model" };

        public string[] GetDependencies()
        {
            return _dependencies;
        }
    }
}
