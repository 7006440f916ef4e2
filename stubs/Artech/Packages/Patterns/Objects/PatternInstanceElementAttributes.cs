// Stand-in for the host IDE SDK: the attribute values of a pattern instance element.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElementAttributes : PropertyManager
    {
        public PatternInstanceElementAttributes(PatternInstanceElement element)
        {
            Element = element;
            Owner = this;
        }

        public PatternInstanceElement Element { get; }

        private static readonly Dictionary<string, object> s_resolvers = new Dictionary<string, object>();

        /// <summary>A property defined here, else one of the element's type in its definition: its default, and the resolver that gives it.</summary>
        public override PropDefinition GetPropertyDefinition(string name)
        {
            PropDefinition definition = base.GetPropertyDefinition(name);
            Specification.SpecificationType type = definition == null ? Element.Specification : null;
            if (type == null || (!type.Defaults.ContainsKey(name) && !type.Resolvers.ContainsKey(name)))
                return definition;
            definition = new PropDefinition(name, typeof(string)) { DefaultValue = type.Defaults.TryGetValue(name, out string value) ? value : null };
            if (type.Resolvers.TryGetValue(name, out string resolver))
                definition.Resolvers.Add(GetResolver(resolver));
            return definition;
        }

        private static object GetResolver(string typeName)
        {
            lock (s_resolvers)
            {
                if (!s_resolvers.TryGetValue(typeName, out object resolver))
                {
                    System.Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? throw new PatternDefinitionException($"Resolver '{typeName}' not found");
                    s_resolvers[typeName] = resolver = Activator.CreateInstance(type);
                }
                return resolver;
            }
        }

        /// <summary>An object attribute (x) is kept as a reference to the object (xReference): read, it is the object; an object set as x reads as its reference.</summary>
        public override object GetPropertyValue(string name)
        {
            if (base.IsPropertyDefault(name) && !base.IsPropertyDefault(name + "Reference"))
                return GetPropertyValue<KBObjectReference>(name + "Reference")?.GetKBObject(Element.Instance?.Model);
            if (name.EndsWith("Reference") && base.IsPropertyDefault(name) && base.GetPropertyValue(name.Substring(0, name.Length - "Reference".Length)) is KBObject set)
                return new KBObjectReference(set);
            return base.GetPropertyValue(name);
        }

        public override bool IsPropertyDefault(string name) => base.IsPropertyDefault(name) && base.IsPropertyDefault(name + "Reference");

        public void SilentSetPropertyValue(string name, object value, object context) => SilentSetPropertyValue(name, value);
    }
}
