/*
 * Converts condition text to and from ConditionType. ConvertFrom takes the text of a string,
 * KMString, StringToParse or StringStorage value and wraps it in a ParseableString tied to the
 * parent KB object taken from the context. ConvertTo goes the other way. It returns trimmed text
 * for string-like targets, the untrimmed data for StringStorage, and a trimmed SpecString, using
 * SpecString.Default for null. Any other source or target type raises a GxException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Parser;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Converters;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using ConditionType = Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public class ConditionsConverter : ParseableStringConverter
    {
        /// <summary>
        /// A parameterless constructor lets the converter be created from the TypeConverter
        /// attribute on ConditionType. It uses ParserType.Default.
        /// </summary>
        public ConditionsConverter()
        : this(ParserType.Default)
        {
        }

        public ConditionsConverter(ParserType conditionType)
        {
            // Stores the parser kind in the inherited Type property.
            Type = conditionType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value stays null instead of becoming an empty condition.
            if (value == null)
                return null;

            // The parent from the context becomes the owning object of the new ParseableString.
            KBObject parentFromContext = GetParentFromContext(context);

            // These are exact type tests, so a subclass of one of these types falls through to the
            // exception below.
            if (value.GetType() == typeof(String) ||
                value.GetType() == typeof(KMString) ||
                value.GetType() == typeof(StringToParse))
            {
                return new ConditionType(new ParseableString(parentFromContext, value.ToString()));
            }
            if (value.GetType() == typeof(StringStorage))
            {
                // If reading Data throws ServiceNotFoundException, the text from the
                // StringStorage's ToString is used instead.
                try
                {
                    string convertedString = ((StringStorage)value).Data;
                    return new ConditionType(new ParseableString(parentFromContext, convertedString));
                }
                catch (ServiceNotFoundException)
                {
                    return new ConditionType(new ParseableString(parentFromContext, value.ToString()));
                }
            }
            else
            {
                throw new GxException(Messages.FormatECannotConvertExpressionToParseableString(value.GetType().Name));
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null maps to null for every target except SpecString, which gets SpecString.Default
            // further down.
            if (value == null && destinationType != typeof(SpecString))
                return null;

            GetParentFromContext(context);
            object convertedValue = null;
			
            // The value is read as a ParseableString, which ConditionType is.
            ParseableString parseable = value as ParseableString;
			
            if (destinationType == typeof(String) ||
                destinationType == typeof(KMString) ||
                destinationType == typeof(StringToParse))
            {
                // Null data gives null for the three string-like targets.
                if (parseable.Data == null)
                    return convertedValue;

                // Text is trimmed for every string-like target, so "  A > 1 " comes back as "A >
                // 1".
                if (destinationType == typeof(KMString))
                    return new KMString(parseable.Data.Trim());
                
                if (destinationType == typeof(StringToParse))
                    return new StringToParse(parseable.Data.Trim());
                
                return parseable.Data.Trim();
            }
            if (destinationType == typeof(StringStorage))
            {
                // StringStorage receives the data untrimmed, and null data stays null.
                return new StringStorage(parseable.Data);
            }
            if (destinationType == typeof(SpecString))
            {
                if (value == null)
                    return SpecString.Default;
                // The null-conditional keeps null data null instead of calling Trim on it.
                return new SpecString(parseable.Data?.Trim());
            }
            throw new GxException(Messages.FormatECannotConvertTypeToType(value.GetType().Name, destinationType.Name));

        }
    }
}
