/*
 * Turns property text into parseable strings for a language parser, and validates source text.
 * Both conversions first read the parser type from the SELDAZOParseableStringTypeAttribute on the
 * converted property. This lets one converter instance serve properties with different parser
 * types. ConvertFrom then wraps the base result in a SELDAZOParseableStringType that carries that
 * type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Language.Parser;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
	public class SELDAZOParseableStringConverter : ParseableStringConverter
	{
		static internal bool Validate(string source, ParserInfo info, OutputMessages output)
		{
			// Passing null makes the other overload create a fresh engine from the language
			// service.
			return Validate(null, source, info, output);
		}

		/// <summary>
		/// Returns false when the parser rejects the source or when anything throws. Parser
		/// messages reach output only if no exception occurs first; an exception's text goes only
		/// to the trace.
		/// </summary>
		static internal bool Validate(IParserEngine parser, string source, ParserInfo info, OutputMessages output)
		{
			bool result = true;

			try
			{
				if (parser == null)
					parser = GenexusBLServices.Language.CreateEngine();
				result &= parser.Validate(info, source);
				if (parser.Output != null)
					output.AddRange(parser.Output);
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("SourceValidation.Validate() exception : " + ex.Message);
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Starts with the default ParserType, which each conversion then replaces with the type
		/// from the property's attribute.
		/// </summary>
		public SELDAZOParseableStringConverter() : this(default(ParserType)) { }
		public SELDAZOParseableStringConverter(ParserType conditionType)
		{
			Type = conditionType;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Each property must carry SELDAZOParseableStringTypeAttribute; without it attrib is
			// null and the next line throws.
			SELDAZOParseableStringTypeAttribute attrib = context.PropertyDescriptor.Attributes[typeof(SELDAZOParseableStringTypeAttribute)] as SELDAZOParseableStringTypeAttribute;
			Type = attrib.ParserType;

			object convertedFrom = base.ConvertFrom(context, culture, value);
			if (convertedFrom != null)
			{
				return new SELDAZOParseableStringType(convertedFrom as ParseableString, Type);
			}

			return null;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			SELDAZOParseableStringTypeAttribute attrib = context.PropertyDescriptor.Attributes[typeof(SELDAZOParseableStringTypeAttribute)] as SELDAZOParseableStringTypeAttribute;
			// The attribute is read again here because the Type from an earlier ConvertFrom may
			// belong to another property.
			Type = attrib.ParserType;

			return base.ConvertTo(context, culture, value, destinationType);
		}

	}
}
