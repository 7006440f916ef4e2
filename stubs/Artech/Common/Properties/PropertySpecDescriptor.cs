// Stand-in for the host IDE SDK: the descriptor of a defined property of a property bag.
using System;
using System.ComponentModel;
using System.Linq;

namespace Artech.Common.Properties
{
    public class PropertySpecDescriptor : PropertyDescriptor
    {
        private readonly PropDefinition m_definition;
        private readonly IPropertyBag m_bag;

        public PropertySpecDescriptor(PropDefinition definition, IPropertyBag bag) : base(definition.Name, definition.Attributes)
        {
            m_definition = definition;
            m_bag = bag;
        }

        public override string DisplayName => m_definition.DisplayName ?? m_definition.Name;
        public override string Description => m_definition.Description;
        public override string Category => m_definition.Category;
        public override Type ComponentType => typeof(PropertiesObject);
        public override Type PropertyType => m_definition.Type;
        public override bool IsReadOnly => false;

        /// <summary>A property its visible-resolver hides is not browsable.</summary>
        public override bool IsBrowsable => base.IsBrowsable && (m_definition.Resolvers.Get<IVisibleResolver>()?.IsVisible(m_bag) ?? true);

        /// <summary>A value is valid when it is of the property's type (null only for a reference type) and its valid-resolver accepts it.</summary>
        public bool IsValidValue(object value)
        {
            // A value of another type is valid when the property's type converter reads it (e.g. a class name for a class type).
            if (value == null ? m_definition.Type != null && m_definition.Type.IsValueType : m_definition.Type != null && !m_definition.Type.IsInstanceOfType(value)
                && !System.ComponentModel.TypeDescriptor.GetConverter(m_definition.Type).CanConvertFrom(value.GetType()))
                return false;
            IValidResolver resolver = m_definition.Resolvers.Get<IValidResolver>();
            return resolver == null || resolver.IsValid(m_bag, value);
        }

        /// <summary>An instance of the editor the definition names (assembly-qualified, or a full name in a loaded assembly) when it is of the asked base type; else the base behaviour.</summary>
        public override object GetEditor(Type editorBaseType)
        {
            string name = m_definition.EditorTypeName;
            Type editorType = string.IsNullOrEmpty(name) ? null : (Type.GetType(name, false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null));
            if (editorType != null && editorBaseType != null && editorBaseType.IsAssignableFrom(editorType))
                return Activator.CreateInstance(editorType);
            return base.GetEditor(editorBaseType);
        }

        public override object GetValue(object component) => ((PropertiesObject)component).GetPropertyValue(Name);
        public override void SetValue(object component, object value) => ((PropertiesObject)component).SetPropertyValue(Name, value);
        public override bool CanResetValue(object component) => !((PropertiesObject)component).IsPropertyDefault(Name);
        public override void ResetValue(object component) => ((PropertiesObject)component).ResetProperty(Name);
        public override bool ShouldSerializeValue(object component) => CanResetValue(component);
    }
}
