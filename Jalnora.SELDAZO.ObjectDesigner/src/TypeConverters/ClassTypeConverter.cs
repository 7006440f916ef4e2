/*
 * Supplies the property grid with a drop-down of theme class names and converts between text and
 * ClassType. GetStandardValues starts the list with a null entry, finds the theme through the
 * selected designer node's form part, and appends that theme's class styles sorted by name. A
 * BaseClassTypeAttribute on the edited property can limit the list to one base class and the
 * styles GetAllStyles returns for it. ConvertFrom wraps text in a ClassType, and ConvertTo gives
 * null for invariant-culture string conversion of anything that is not a ClassType.
 */
using Artech.Architecture.Common.Converters;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Artech.Genexus.Common.Objects.Themes;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public class ClassTypeConverter : TypeConverter
    {
        /// <summary>
        /// Returning true makes the grid offer GetStandardValues as a list.
        /// GetStandardValuesExclusive is not overridden and stays false in the base TypeConverter,
        /// so typed names not in the list are still accepted.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            BaseCollection<ClassType> values = new BaseCollection<ClassType>();
            // The null entry lets the user clear the class. It stays first because only the theme
            // classes added after it are sorted.
            values.Add(null);//Add empty value

            // When no theme is found, the list holds only the null entry.
            Theme theme = GetTheme(context);
            if(theme != null)
                CalculateStandardValues(context, theme, values);

            return new StandardValuesCollection(values);
        }

        /// <summary>
        /// Yields null unless the edited object's PropertiesObject is a BaseDesignerNodeAttributes.
        /// In that case the form part's generator manager gives the theme reference, which is
        /// loaded as a Theme from the part's own model.
        /// </summary>
        private Theme GetTheme(ITypeDescriptorContext context)
        {
            PropertiesObject propertiesObject = PropertiesObject.GetFrom(context.Instance);
            if (propertiesObject == null)
                return null;

            var node = propertiesObject as BaseDesignerNodeAttributes;
            if (node != null)
            {
                var formDesignerPart = node.Node.FormDesignerPart;
                return formDesignerPart.GeneratorManager.GetTheme(formDesignerPart).GetKBObject<Theme>(formDesignerPart.Model);
            }

            return null;
        }

        private void CalculateStandardValues(ITypeDescriptorContext context, Theme theme, BaseCollection<ClassType> values)
        {
            PropertiesObject propertiesObject = PropertiesObject.GetFrom(context.Instance);
            KBModel model = ConverterHelper.GetModelFromContext(context);

            if (propertiesObject != null)
            {
                // Without the attribute, baseClass stays null and every class style in the theme
                // is listed.
                var baseClassTypeAttribute = context.PropertyDescriptor.Attributes[typeof(BaseClassTypeAttribute)] as BaseClassTypeAttribute;
                string baseClass = null;
                if (baseClassTypeAttribute != null)
                {
                    baseClass = baseClassTypeAttribute.BaseClassType;
                }

                // Sorted by class name, so "Table", "Attribute", "Grid" are listed as "Attribute",
                // "Grid", "Table".
                values.AddRange(GetThemeClasses(model, theme, baseClass).OrderBy(classType => classType.ToString()));
            }

        }

        /// <summary>
        /// Yields lazily. For each GxClassThemeStyle whose name equals baseClass (case-sensitive),
        /// or for every one when baseClass is null, it yields the style and then each style from
        /// its GetAllStyles. With baseClass "Grid", only the "Grid" style and its GetAllStyles
        /// results come out.
        /// </summary>
        public static IEnumerable<ClassType> GetThemeClasses(KBModel model, Theme theme, string baseClass)
        {
            foreach (var style in theme.ThemeStyles.Styles.OfType<GxClassThemeStyle>())
            {
                if (baseClass == null || style.Name.Equals(baseClass))
                {
                    yield return new ClassType(model, style.Name);
                    foreach (var childStyle in style.GetAllStyles())
                    {
                        yield return new ClassType(model, childStyle.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Only string sources are accepted, so text typed or picked in the grid reaches
        /// ConvertFrom.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(String));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // If the edited instance has no PropertiesObject, the result is null rather than a
            // ClassType.
            if ((PropertiesObject.GetFrom(context.Instance))==null)
                return null;

            KBModel model = ConverterHelper.GetModelFromContext(context);
            // This is an exact type test. Any non-string value, including null, becomes a
            // ClassType with an empty name.
            if (value != null && value.GetType() == typeof(String))
            {
                return new ClassType(model, (String)value);
            }

            return new ClassType(model, "");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only invariant-culture conversion to string is intercepted. Null, or a value whose
            // exact type is not ClassType, gives null. A ClassType falls through to the base
            // converter, which uses ToString and so gives the class name.
            if (destinationType == typeof(String) && culture == CultureInfo.InvariantCulture)
            {
                if (value == null || value.GetType() != typeof(ClassType) || ((ClassType)value).ToString() == null)
                {
                    return null;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
