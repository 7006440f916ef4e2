// ValriRexPatternCustomTypeSupport hands out ValriRexResponsiveSizesTypeConverter for the pattern's
// ResponsiveSizes type. As its siblings (011's RaltaVioResponsiveSizesTypeConverter and
// RaltaVioResponsiveSizesConverter, 009's K2BESResponsiveSizesTypeConverter) it reads and writes the value through the
// SDK's responsive sizes converter, the value read being the ValriRexResponsiveSizes the elements ask their
// attributes for.
using System.ComponentModel;
using System.Globalization;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.ValriRex
{
	public class ValriRexResponsiveSizesConverter : ResponsiveSizesConverter
	{
		public static readonly ValriRexResponsiveSizesConverter Instance = new ValriRexResponsiveSizesConverter();

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			ResponsiveSizes responsiveSizes = base.ConvertFrom(context, culture, value) as ResponsiveSizes;
			ValriRexResponsiveSizes result = new ValriRexResponsiveSizes();
			result.Values.Clear();
			result.Values.AddRange(responsiveSizes.Values);
			return result;
		}
	}

	public class ValriRexResponsiveSizesTypeConverter : IPatternCustomTypeConverter
	{
		public static readonly ValriRexResponsiveSizesTypeConverter Instance = new ValriRexResponsiveSizesTypeConverter();

		public object FromString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion source, string strValue)
		{
			return ValriRexResponsiveSizesConverter.Instance.ConvertFrom(null, null, strValue);
		}

		public string ToString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion target, object value)
		{
			return (string)ValriRexResponsiveSizesConverter.Instance.ConvertTo(null, null, value, typeof(string));
		}
	}
}
