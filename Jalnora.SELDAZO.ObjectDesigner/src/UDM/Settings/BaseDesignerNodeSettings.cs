/*
 * Abstract base for one generator's designer settings. Subclasses expose each setting as a public
 * property that reads and writes through a BaseDesignerNodeSettingsAttributes KB object held in
 * _Attributes. SetAttributes or SetKBObject must run before GetPropertyValue, SetPropertyValue or
 * Model, because those use _Attributes without a null check. GetPropertiesDefinitions uses
 * reflection to turn the same properties into grid definitions. Each definition is either taken
 * ready-made from a type named by the property's NodePropertyDefinitionAttribute or built from the
 * property's other attributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Parser;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Common.Properties;
using Artech.Common.Properties.Resolvers;
using Artech.Genexus.Common.Converters;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    public abstract class BaseDesignerNodeSettings
    {
        /// <summary>
        /// Holds the settings KB object. It is null until SetAttributes or SetKBObject assigns it.
        /// </summary>
        protected BaseDesignerNodeSettingsAttributes _Attributes;

        public abstract Guid Id { get; }

        public BaseDesignerNodeSettingsAttributes SettingsAttributes
        {
            get { return _Attributes; }
        }

        public bool Dirty
        {
            // Reports false when no settings object has been attached yet.
            get { return SettingsAttributes?.Dirty ?? false; }
        }

        protected BaseDesignerNodeSettings()
        {
        }

        public void SetAttributes(BaseDesignerNodeSettingsAttributes attributes)
        {
            _Attributes = attributes;
        }

        internal void SetKBObject(IGeneratorManager genManager, KBModel model)
        {
            // A new object is fetched or created when none is held, its KB is closed, it belongs
            // to another model, or its Type differs from the generator's Id. The null test comes
            // first so the later tests never touch a missing object. Otherwise the current
            // instance is kept, with any changes it holds.
            if (_Attributes == null || !_Attributes.Model.KB.IsOpen || _Attributes.Model != model ||
                _Attributes.Type != genManager.Id)
            {
                _Attributes = BaseDesignerNodeSettingsAttributes.GetInstance(genManager.Id, model);
            }
        }

        protected T GetPropertyValue<T>(String propertyName)
        {
            return _Attributes.GetPropertyValue<T>(propertyName);
        }

        protected void SetPropertyValue(String propertyName, Object value)
        {
            _Attributes.SetPropertyValue(propertyName, value);
        }

        /// <summary>
        /// Returns one PropDefinition for each public property carrying exactly one
        /// NodePropertyDefinitionAttribute, inherited ones included, in the order GetProperties
        /// gives. Properties with none or several are skipped.
        /// </summary>
        internal virtual PropDefinitionCollection GetPropertiesDefinitions(IGeneratorManager generatorManager)
        {
            PropDefinitionCollection propDefinitionCollection = new PropDefinitionCollection();

            PropertyInfo[] propertyInfos = GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                object[] attributesPropertyDefinition =
                    propertyInfo.GetCustomAttributes(typeof (NodePropertyDefinitionAttribute), true);
                if (attributesPropertyDefinition.Length == 1)
                {
                    NodePropertyDefinitionAttribute nodePropertyDefinitionAttribute =
                        attributesPropertyDefinition[0] as NodePropertyDefinitionAttribute;

                    PropDefinition propDefinition;

                    // When Definition names a type, its static Instance is read, trying a property
                    // first and then a field. That object's Definition value is used as is, and
                    // none of the attribute-based steps in the else branch apply.
                    if (nodePropertyDefinitionAttribute.Definition != null)
                    {
                        object propDefObject =
                            nodePropertyDefinitionAttribute.Definition.GetProperty("Instance")?.GetValue(null) ??
                            nodePropertyDefinitionAttribute.Definition.GetField("Instance")?.GetValue(null);

                        // Throws ApplicationException when Instance is missing or holds null.
                        if (propDefObject == null)
                        {
                            throw new ApplicationException("Property " + nodePropertyDefinitionAttribute.Definition.FullName +
                                                           " MUST have a static property or field named \'Instance\'."
                                );
                        }

                        PropertyInfo propDefinitionInstancePropertyInfo =
                            propDefObject.GetType()?.GetProperty("Definition");

                        if (propDefinitionInstancePropertyInfo == null)
                        {
                            throw new ApplicationException("Property " + nodePropertyDefinitionAttribute.Definition.FullName
                                                           + ".Instance MUST have a property named Definition.");
                        }

                        propDefinition = propDefinitionInstancePropertyInfo.GetValue(propDefObject) as PropDefinition;
                    }
                    else
                    {
                        // The definition is named after the property and typed by the property's
                        // type.
                        propDefinition = new PropDefinition(propertyInfo.Name, propertyInfo.PropertyType);

                        if (!String.IsNullOrEmpty(nodePropertyDefinitionAttribute.Values))
                        {
                            List<ValuesItem> values = new List<ValuesItem>();

                            // The first and last characters are dropped whatever they are, and the
                            // rest is split on ';'. For example "(Left;Right;*)" gives the items
                            // Left and Right.
                            string valuesSplitter = nodePropertyDefinitionAttribute.Values.Substring(1,
                                nodePropertyDefinitionAttribute.Values.Length - 2);

                            bool notStrict = true;

                            foreach (string value in valuesSplitter.Split(';'))
                            {
                                // The "*" entry is not added as an item. It sets notStrict to
                                // false, which is passed to the ValuesResolver.
                                if (value == "*")
                                {
                                    notStrict = false;
                                }
                                else
                                {
                                    values.Add(new ValuesItem(value, value));
                                }
                            }

                            // The list is shown through StandardValuesConverter, but a
                            // TypeConverterAttribute on the property later replaces this converter
                            // name.
                            propDefinition.ConverterTypeName = typeof (StandardValuesConverter).AssemblyQualifiedName;

                            ValuesResolver valuesResolver = new ValuesResolver(values, notStrict);
                            propDefinition.Resolvers.Add(valuesResolver);
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (CategoryAttribute), true);
                        if (attributesPropertyDefinition.Length == 1)
                        {
                            CategoryAttribute categoryAttribute =
                                attributesPropertyDefinition[0] as CategoryAttribute;

                            // The category is prefixed with the generator's settings name.
                            // Generator "Web" with category "Layout" gives "WebSettings\Layout".
                            propDefinition.Category = this.Category(categoryAttribute.Category, generatorManager);
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (ReadOnlyAttribute), true);
                        // Only ReadOnly(true) adds a resolver. ReadOnly(false) adds nothing.
                        if (attributesPropertyDefinition.Length == 1 &&
                            (attributesPropertyDefinition[0] as ReadOnlyAttribute).IsReadOnly)
                        {
                            ReadOnlyResolver readOnlyResolver = new ReadOnlyResolver(true);
                            propDefinition.Resolvers.Add(readOnlyResolver);
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (BrowsableAttribute), true);
                        // A Browsable attribute wins. Only without one is a dependency-based
                        // visibility resolver built from the property name and its listed
                        // dependencies.
                        if (attributesPropertyDefinition.Length == 1)
                        {
                            BrowsableAttribute browsableAttribute =
                                attributesPropertyDefinition[0] as BrowsableAttribute;

                            propDefinition.Resolvers.Add(new VisibleResolver(browsableAttribute.Browsable));
                        }
                        else if (
                            (attributesPropertyDefinition =
                                propertyInfo.GetCustomAttributes(typeof (BaseDesignerNodeVisibleResolverAttribute),
                                    true)).Length == 1)
                        {
                            BaseDesignerNodeVisibleResolverAttribute browsableAttribute =
                                attributesPropertyDefinition[0] as BaseDesignerNodeVisibleResolverAttribute;

                            propDefinition.Resolvers.Add(new BaseDesignerNodeVisibleResolver(propertyInfo.Name,
                                browsableAttribute.PropertiesDependencies));
                        }

                        // A dependency-based validity resolver is added whenever its attribute is
                        // present, independent of the visibility choice above.
                        if ((attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (BaseDesignerNodeValidResolverAttribute), true))
                            .Length == 1)
                        {
                            BaseDesignerNodeValidResolverAttribute validAttribute =
                                attributesPropertyDefinition[0] as BaseDesignerNodeValidResolverAttribute;

                            propDefinition.Resolvers.Add(new BaseDesignerNodeValidResolver(propertyInfo.Name,
                                validAttribute.PropertiesDependencies));
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (DefaultValueAttribute), true);
                        // Only the first default source present is used, checked in this order:
                        // DefaultValueAttribute, the dependency-based default, the
                        // Spanish/English/Portuguese language string, then DefaultResolverType.
                        if (attributesPropertyDefinition.Length == 1)
                        {
                            DefaultValueAttribute defaultValueAttribute =
                                attributesPropertyDefinition[0] as DefaultValueAttribute;

                            propDefinition.Resolvers.Add(new DefaultResolver(defaultValueAttribute.Value));
                        }
                        else if (
                            (attributesPropertyDefinition =
                                propertyInfo.GetCustomAttributes(typeof (BaseDesignerNodeDefaultValueResolverAttribute),
                                    true)).Length == 1)
                        {
                            BaseDesignerNodeDefaultValueResolverAttribute defaultValueAttribute =
                                attributesPropertyDefinition[0] as BaseDesignerNodeDefaultValueResolverAttribute;

                            propDefinition.Resolvers.Add(new BaseDesignerNodeDefaultResolver(propertyInfo.Name,
                                defaultValueAttribute.PropertiesDependencies));
                        }
                        else if ((attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(
                                typeof (BaseDesignerNodeDefaultLanguageValueResolverAttribute), true)).Length == 1)
                        {

                            BaseDesignerNodeDefaultLanguageValueResolverAttribute defaultLanguageValueAttribute =
                                    attributesPropertyDefinition[0] as BaseDesignerNodeDefaultLanguageValueResolverAttribute;

                            propDefinition.Resolvers.Add(new LanguageStringResolver(
                                    defaultLanguageValueAttribute.SpanishValue,
                                    defaultLanguageValueAttribute.EnglishValue,
                                    defaultLanguageValueAttribute.PortugueseValue));
                        }
                        else if (nodePropertyDefinitionAttribute.DefaultResolverType != null)
                        {
                            // The resolver type needs a constructor Activator can call with no
                            // arguments. The instance must implement IDefaultResolver, or a
                            // SELDAZOObjectDesignerException is thrown.
                            var defaultResolverType =
                                Activator.CreateInstance(nodePropertyDefinitionAttribute.DefaultResolverType);
                            if (defaultResolverType == null)
                                throw new SELDAZOObjectDesignerException("Default resolver type could not be instantiated");
                            if (!(defaultResolverType is IDefaultResolver))
                                throw new SELDAZOObjectDesignerException("Type " +
                                                                          nodePropertyDefinitionAttribute.DefaultResolverType
                                                                              .AssemblyQualifiedName +
                                                                          " is not a IDefaultResolver");

                            propDefinition.Resolvers.Add((IDefaultResolver) defaultResolverType);
                        }

                        // This resolver is added in addition to any validity resolver from
                        // BaseDesignerNodeValidResolverAttribute.
                        if (nodePropertyDefinitionAttribute.ValidResolverType != null)
                        {
                            var validResolverType =
                                Activator.CreateInstance(nodePropertyDefinitionAttribute.ValidResolverType);

                            if (validResolverType == null)
                                throw new SELDAZOObjectDesignerException("Valid resolver type could not be instantiated");
                            if (!(validResolverType is IValidResolver))
                                throw new SELDAZOObjectDesignerException("Type " +
                                                                          nodePropertyDefinitionAttribute.ValidResolverType
                                                                              .AssemblyQualifiedName +
                                                                          " is not a IValidResolver");

                            propDefinition.Resolvers.Add((IValidResolver) validResolverType);
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (DescriptionAttribute), true);
                        if (attributesPropertyDefinition.Length == 1)
                        {
                            DescriptionAttribute descriptionAttribute =
                                attributesPropertyDefinition[0] as DescriptionAttribute;

                            propDefinition.DisplayName = descriptionAttribute.Description;
                        }
                        else
                        {
                            // Without a Description attribute, a space goes between each
                            // lowercase-uppercase pair. "ShowHeaderRow" becomes "Show Header Row",
                            // while "HTMLText" stays unchanged.
                            propDefinition.DisplayName = Regex.Replace(propertyInfo.Name, "([a-z])([A-Z])", "$1 $2");
                        }

                        attributesPropertyDefinition =
                            propertyInfo.GetCustomAttributes(typeof (TypeConverterAttribute), true);

                        if (attributesPropertyDefinition.Length == 1)
                        {
                            TypeConverterAttribute typeConverterAttribute =
                                attributesPropertyDefinition[0] as TypeConverterAttribute;

                            propDefinition.ConverterTypeName = typeConverterAttribute.ConverterTypeName;
                        }

                        // A ValidValueResolver is added only when NotNull is true, and it also
                        // receives UniqueKeyType.
                        if (nodePropertyDefinitionAttribute.NotNull)
                        {
                            propDefinition.Resolvers.Add(new ValidValueResolver(nodePropertyDefinitionAttribute.NotNull, nodePropertyDefinitionAttribute.UniqueKeyType));
                        }

                        var attributes = new List<Attribute>();

                        // A KBObjectReferenceSettingsAttribute goes first, followed by every
                        // IOptionAttribute such as BaseClassTypeAttribute. These travel with the
                        // definition so converters can read them later.
                        if (
                            (attributesPropertyDefinition =
                                propertyInfo.GetCustomAttributes(typeof (KBObjectReferenceSettingsAttribute), true))
                                .Length == 1)
                        {
                            KBObjectReferenceSettingsAttribute kbReferenceAttribute =
                                attributesPropertyDefinition[0] as KBObjectReferenceSettingsAttribute;
                            attributes.Add(kbReferenceAttribute);
                        }

                        foreach (Attribute attr in propertyInfo.GetCustomAttributes(true))
                        {
                            if (attr is IOptionAttribute)
                                attributes.Add(attr);
                        }

                        propDefinition.Attributes = attributes.ToArray();

                        // Properties of this collection type get a dedicated editor, named by its
                        // full type name.
                        if (propertyInfo.PropertyType == typeof (DefaultSemanticDateRangeSetCollection))
                        {
                            propDefinition.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
                        }
                    }

                    propDefinitionCollection.Add(propDefinition);
                }
            }
            return propDefinitionCollection;
        }

        private string Category(string category, IGeneratorManager generatorManager)
        {
            // The generator name is trimmed before "Settings" is appended, so " Web " with
            // "General" gives "WebSettings\General".
            return String.Format("{0}\\{1}", String.Format("{0}Settings", generatorManager.GeneratorName.Trim()),
                category);
        }

        public KBModel Model
        {
            get { return _Attributes.Model; }
        }

        /// <summary>
        /// Defaults to First. The setter always throws, so a subclass that needs another position
        /// must override both accessors.
        /// </summary>
        public virtual FormDesignerPartPosition FormDesignerPartPosition
        {
            get { return FormDesignerPartPosition.First; }
            set { throw new NotSupportedException(); }
        }
    }
}
