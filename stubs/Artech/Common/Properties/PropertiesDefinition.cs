// Stand-in for the host IDE SDK: a set of property definitions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertiesDefinition : IEnumerable<PropDefinition>
    {
        private static readonly Dictionary<string, PropertiesDefinition> s_registered = new Dictionary<string, PropertiesDefinition>();
        private readonly List<PropDefinition> m_definitions = new List<PropDefinition>();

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

        public void Add(PropDefinition definition)
        {
            m_definitions.RemoveAll(d => d.Name == definition.Name);
            m_definitions.Add(definition);
        }

        public void AddRange(IEnumerable<PropDefinition> definitions)
        {
            foreach (PropDefinition d in definitions)
                Add(d);
        }

        public PropDefinition Get(string name) => m_definitions.FirstOrDefault(d => d.Name == name);

        public bool Contains(string name) => Get(name) != null;

        public int Count => m_definitions.Count;

        public IEnumerator<PropDefinition> GetEnumerator() => m_definitions.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
