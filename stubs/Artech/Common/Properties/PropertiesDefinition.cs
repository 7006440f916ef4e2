// Stand-in for the host IDE SDK: a set of property definitions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertiesDefinition : PropDefinitionCollection
    {
        private static readonly Dictionary<string, PropertiesDefinition> s_registered = new Dictionary<string, PropertiesDefinition>();

        /// <summary>Adds definitions (from a package) to the shared set of a key.</summary>
        public static void Register(string key, PropertiesDefinition definition)
        {
            if (!s_registered.TryGetValue(key, out PropertiesDefinition set))
                s_registered[key] = set = new PropertiesDefinition(key);
            set.AddRange(definition);
        }

        public static PropertiesDefinition GetRegistered(string key) => s_registered.TryGetValue(key, out PropertiesDefinition set) ? set : null;

        public PropertiesDefinition() { }

        public PropertiesDefinition(string key)
        {
            Key = key;
        }

        public string Key { get; }

        /// <summary>Adds a definition, replacing one of the same name.</summary>
        public new void Add(PropDefinition definition)
        {
            RemoveAll(d => d.Name == definition.Name);
            base.Add(definition);
        }

        public new void AddRange(IEnumerable<PropDefinition> definitions)
        {
            foreach (PropDefinition d in definitions)
                Add(d);
        }

        public PropDefinition Get(string name) => this.FirstOrDefault(d => d.Name == name);

        public PropDefinition Find(string name) => Get(name);

        public PropDefinition GetPropDefinition(string name) => Get(name);

        public bool Contains(string name) => Get(name) != null;


        /// <summary>The definition of the property of that name (null when there is none).</summary>
        public PropDefinition this[string name] => Get(name);
    }
}
