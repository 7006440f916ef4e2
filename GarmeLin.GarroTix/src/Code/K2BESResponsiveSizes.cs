/*
 * Reading a value through these converters yields a K2BESResponsiveSizes instead of the base
 * ResponsiveSizes type. The pattern-facing converter forwards FromString and ToString to the one
 * shared converter instance, with no descriptor context and no culture, so the base converter does
 * all parsing and formatting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix.Code
{
	public class K2BESResponsiveSizesConverter : ResponsiveSizesConverter
	{
		/// <summary>
		/// Shared instance used by the pattern converter below; the constructor is protected, so
		/// other code cannot create its own instances.
		/// </summary>
		public static readonly K2BESResponsiveSizesConverter Instance = new K2BESResponsiveSizesConverter();
		
		protected K2BESResponsiveSizesConverter()
		{
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
		{
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			return base.ConvertTo(context, culture, value, destinationType);
		}

		// Overrides the ConvertFrom method of TypeConverter.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			ResponsiveSizes responsiveSizes = base.ConvertFrom(context, culture, value) as ResponsiveSizes;
						
			// The parsed values move into a new K2BESResponsiveSizes. Clear runs first, so any
			// entries the new object starts with are dropped and the result holds exactly the
			// parsed list.
			K2BESResponsiveSizes result = new K2BESResponsiveSizes();
			result.Values.Clear();
			result.Values.AddRange(responsiveSizes.Values);
			return result;
		}
	}

	public class K2BESResponsiveSizesTypeConverter : IPatternCustomTypeConverter
	{
		public static readonly K2BESResponsiveSizesTypeConverter Instance = new K2BESResponsiveSizesTypeConverter();
		
		protected K2BESResponsiveSizesTypeConverter()
		{
		}

		public object FromString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion source, string strValue)
		{
			return K2BESResponsiveSizesConverter.Instance.ConvertFrom(null, null, strValue);
		}

		public string ToString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion target, object value)
		{
			// Formatting uses the base ConvertTo with string as the target, so the K2BES subtype
			// is written as the same text as the base type.
			return (string)K2BESResponsiveSizesConverter.Instance.ConvertTo(null, null, value, typeof(string));
		}
	}
}
