// Stand-in for the host IDE SDK: definition of a property.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropDefinition
    {
        private readonly Dictionary<string, string> m_flags = new Dictionary<string, string>();

        public PropDefinition(string name, Type type)
        {
            Name = name;
            Type = type;
            DisplayName = name;
        }

        public PropDefinition(string name, Type type, string category) : this(name, type)
        {
            Category = category;
        }

        public PropDefinition(string name, Type type, string category, string description, object defaultValue = null) : this(name, type, category)
        {
            Description = description;
            DefaultValue = defaultValue;
        }

        public PropDefinition(string name, Type type, string category, string displayName, string description, object defaultValue) : this(name, type, category, description, defaultValue)
        {
            DisplayName = displayName;
        }

        public PropDefinition(string name, Type type, string category, string description, object defaultValue, Type editorType, Type converterType) : this(name, type, category, description, defaultValue)
        {
            EditorTypeName = editorType?.AssemblyQualifiedName;
            ConverterTypeName = converterType?.AssemblyQualifiedName;
        }

        public string Name { get; }

        /// <summary>Takes the property of the bag given back to its default.</summary>
        public void ResetValue(IPropertyBag bag) => bag.ResetProperty(Name);
        public Type Type { get; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public object DefaultValue { get; set; }
        public string ConverterTypeName { get; set; }
        public string TypeConverterName { get => ConverterTypeName; set => ConverterTypeName = value; }
        public string EditorTypeName { get; set; }
        public Attribute[] Attributes { get; set; } = new Attribute[0];
        public ResolversCollection Resolvers { get; } = new ResolversCollection();
        public IDictionary<string, string> Flags => m_flags;

        public IValuesResolver ValuesResolver => Resolvers.Get<IValuesResolver>();

        public void AddAttributes(params Attribute[] attributes) => Attributes = Attributes.Concat(attributes).ToArray();

        public void AddFlag(string name, string value) => m_flags[name] = value;

        public string GetFlag(string name) => m_flags.TryGetValue(name, out string v) ? v : null;

        /// <summary>The default value: the first default resolver that answers, else DefaultValue (a value type's zero value when none is given).</summary>
        public object GetDefaultValue(IPropertyBag bag)
        {
            foreach (IDefaultResolver r in Resolvers.OfType<IDefaultResolver>())
                if (r.GetDefaultValue(bag, out object value))
                    return value;
            return DefaultValue ?? (Type != null && Type.IsValueType ? Activator.CreateInstance(Type) : null);
        }
    }
}
