// Stand-in for the host IDE SDK: an object holding property values in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertiesObject : IPropertyBag, IEnumerable<Property>
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private PropertiesDefinition m_definition;

        public PropertiesObject() : this(new PropertiesDefinition()) { }

        public PropertiesObject(PropertiesDefinition definition)
        {
            m_definition = definition ?? new PropertiesDefinition();
        }

        public PropertiesObject(PropDefinitionCollection definitions) : this(ToDefinition(definitions)) { }

        private static PropertiesDefinition ToDefinition(PropDefinitionCollection definitions)
        {
            if (definitions == null || definitions is PropertiesDefinition)
                return (PropertiesDefinition)definitions;
            var definition = new PropertiesDefinition();
            definition.AddRange(definitions);
            return definition;
        }

        /// <summary>The definitions of the properties the object holds.</summary>
        public PropertiesDefinition PropDefinitionCollection => GetPropertiesDefinition();

        /// <summary>Adds definitions to the object's set (replacing those of the same name).</summary>
        public void AddDefinitions(IEnumerable<PropDefinition> definitions) => GetPropertiesDefinition().AddRange(definitions);

        public bool ContainsPropertyDefinition(string name) => GetPropertyDefinition(name) != null;

        /// <summary>True while no property has been set since creation or the last reset.</summary>
        public bool IsPristine { get; set; } = true;

        /// <summary>Drops every value set, back to the defaults.</summary>
        public virtual void Reset()
        {
            m_values.Clear();
            IsPristine = true;
        }

        public event PropertyValueChangedHandler PropertyValueChanged;

        public PropertiesObject Properties => this;

        /// <summary>The property of that name (defined or set), or null.</summary>
        public Property GetProperty(string name) => GetPropertyDefinition(name) != null || m_values.ContainsKey(name) ? new Property(name, GetPropertyValue(name), IsPropertyDefault(name)) : null;

        /// <summary>The property bag of an object (the object itself when it is one).</summary>
        public static PropertiesObject GetFrom(object obj) => obj as PropertiesObject;

        public object this[string name]
        {
            get => GetPropertyValue(name);
            set => SetPropertyValue(name, value);
        }

        /// <summary>The value a text stands for, converted to the property's defined type.</summary>
        public object GetPropertyValueFromString(string name, string value)
        {
            PropDefinition def = GetPropertyDefinition(name);
            if (def == null || def.Type == typeof(string) || value == null)
                return value;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(def.Type);
            return converter.ConvertFromInvariantString(value);
        }

        /// <summary>Names of the values set explicitly.</summary>
        public IEnumerable<string> SetPropertyNames => m_values.Keys;

        public virtual PropertiesDefinition GetPropertiesDefinition() => m_definition;

        public void SetPropertiesDefinition(PropertiesDefinition definition) => m_definition = definition;

        public virtual PropDefinition GetPropertyDefinition(string name) => GetPropertiesDefinition().Get(name);

        public virtual object GetPropertyValue(string name)
        {
            if (m_values.TryGetValue(name, out object value))
                return value;
            PropDefinition def = GetPropertyDefinition(name);
            return def?.GetDefaultValue(Manager());
        }

        public T GetPropertyValue<T>(string name)
        {
            object value = GetPropertyValue(name);
            if (value == null)
                return default(T);
            if (value is T t)
                return t;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
            if (typeof(T).IsEnum && value is string s)
                return (T)Enum.Parse(typeof(T), s, true);
            // An enum value reads as another enum type by its number, as unboxing it would.
            if (typeof(T).IsEnum && value is Enum)
                return (T)Enum.ToObject(typeof(T), value);
            if (converter.CanConvertFrom(value.GetType()))
                return (T)converter.ConvertFrom(new TypeDescriptorContext(null, this), System.Globalization.CultureInfo.InvariantCulture, value);
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public string GetPropertyValueString(string name)
        {
            object value = GetPropertyValue(name);
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public virtual void SetPropertyValue(string name, object value)
        {
            m_values.TryGetValue(name, out object old);
            m_values[name] = value;
            IsPristine = false;
            OnPropertyValueChanged(new PropertyValueChangedArgs(name, old, value));
        }

        public virtual void SilentSetPropertyValue(string name, object value)
        {
            m_values[name] = value;
        }

        public virtual bool IsPropertyDefault(string name) => !m_values.ContainsKey(name);

        public virtual void ResetProperty(string name)
        {
            if (m_values.TryGetValue(name, out object old))
            {
                m_values.Remove(name);
                OnPropertyValueChanged(new PropertyValueChangedArgs(name, old, GetPropertyValue(name)));
            }
        }

        public virtual void SilentResetProperty(string name) => m_values.Remove(name);

        /// <summary>A value of a defined property written as text, in the form of T.</summary>
        public string ConvertPropertyValueToString<T>(string name, object value) where T : IStringInitialize, new()
        {
            PropDefinition def = GetPropertyDefinition(name);
            string text = value == null ? null : def != null && def.Type != null && def.Type != typeof(string)
                ? System.ComponentModel.TypeDescriptor.GetConverter(def.Type).ConvertToInvariantString(value)
                : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            return new T { Data = text }.Data;
        }

        /// <summary>The defined properties set on the object, as text in the form of T (those the filter takes, when given).</summary>
        public IEnumerable<StringProperty> SerializedProperties<T>(ISerializerFilter filter) where T : IStringInitialize, new()
        {
            foreach (PropDefinition def in GetPropertiesDefinition().ToList())
            {
                if (!m_values.TryGetValue(def.Name, out object value) || value == null || (filter != null && !filter.Include(def.Name)))
                    continue;
                yield return new StringProperty(def.Name, ConvertPropertyValueToString<T>(def.Name, value));
            }
        }

        /// <summary>Sets a property from its text in the form of T, without raising a change; false when the text is not a value of the property.</summary>
        public bool SetPropertyValueString<T>(string name, string value) where T : IStringInitialize, new()
        {
            object converted;
            try
            {
                converted = GetPropertyValueFromString(name, new T { Data = value }.Data);
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e.InnerException is FormatException)
            {
                return false;
            }
            SilentSetPropertyValue(name, converted);
            return true;
        }

        /// <summary>Called once the values are read back: the object stands as loaded, unchanged.</summary>
        public virtual void EndDeserialization() => IsPristine = true;

        private PropertyManager m_manager;

        /// <summary>The property manager over this bag (the bag itself when it is one).</summary>
        private PropertyManager Manager() => this as PropertyManager ?? (m_manager ?? (m_manager = new PropertyManager { PropertiesObject = this, Owner = this }));

        /// <summary>Descriptors of the defined properties; as the host does, their resolvers are handed the bag's property manager.</summary>
        public System.ComponentModel.PropertyDescriptorCollection GetProperties() =>
            new System.ComponentModel.PropertyDescriptorCollection(GetPropertiesDefinition().Select(d => (System.ComponentModel.PropertyDescriptor)new PropertySpecDescriptor(d, Manager())).ToArray());

        /// <summary>Whether every value set on a defined property is valid for it; each invalid one is reported.</summary>
        public virtual bool ValidateState(Artech.Common.Diagnostics.OutputMessages output)
        {
            bool valid = true;
            foreach (PropertySpecDescriptor desc in GetProperties())
            {
                if (!m_values.TryGetValue(desc.Name, out object value) || desc.IsValidValue(value))
                    continue;
                output?.Add(new Artech.Common.Diagnostics.OutputError(Resources.Messages.FormatPropertyInvalidValue(value, desc.DisplayName)));
                valid = false;
            }
            return valid;
        }

        protected virtual void OnPropertyValueChanged(PropertyValueChangedArgs e) => PropertyValueChanged?.Invoke(this, e);

        /// <summary>Every defined or set property, with its value.</summary>
        public IEnumerator<Property> GetEnumerator()
        {
            var names = GetPropertiesDefinition().Select(d => d.Name).Concat(m_values.Keys).Distinct().ToList();
            foreach (string name in names)
                yield return new Property(name, GetPropertyValue(name), IsPropertyDefault(name));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The values set, as text: &lt;Properties&gt;&lt;Property&gt;&lt;Name/&gt;&lt;Value/&gt;&lt;/Property&gt;...&lt;/Properties&gt;.</summary>
        public string SerializeToXml()
        {
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement properties = doc.CreateElement("Properties");
            doc.AppendChild(properties);
            foreach (KeyValuePair<string, object> value in m_values)
            {
                System.Xml.XmlElement property = doc.CreateElement("Property");
                property.AppendChild(doc.CreateElement("Name")).InnerText = value.Key;
                PropDefinition def = GetPropertyDefinition(value.Key);
                property.AppendChild(doc.CreateElement("Value")).InnerText = value.Value == null ? string.Empty : def?.Type != null && def.Type != typeof(string)
                    ? System.ComponentModel.TypeDescriptor.GetConverter(def.Type).ConvertToInvariantString(value.Value)
                    : Convert.ToString(value.Value, System.Globalization.CultureInfo.InvariantCulture);
                properties.AppendChild(property);
            }
            return doc.OuterXml;
        }
    }
}
