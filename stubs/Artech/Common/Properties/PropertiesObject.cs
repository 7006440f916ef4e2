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
            return def?.GetDefaultValue(this);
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
            if (converter.CanConvertFrom(value.GetType()))
                return (T)converter.ConvertFrom(value);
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

        protected virtual void OnPropertyValueChanged(PropertyValueChangedArgs e) => PropertyValueChanged?.Invoke(this, e);

        /// <summary>Every defined or set property, with its value.</summary>
        public IEnumerator<Property> GetEnumerator()
        {
            var names = GetPropertiesDefinition().Select(d => d.Name).Concat(m_values.Keys).Distinct().ToList();
            foreach (string name in names)
                yield return new Property(name, GetPropertyValue(name), IsPropertyDefault(name));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
