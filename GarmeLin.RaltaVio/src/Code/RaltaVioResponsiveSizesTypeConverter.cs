/*
 * Adapts the responsive-sizes converter to the pattern custom-type interface, so string-stored
 * pattern settings are read into and written from RaltaVioResponsiveSizes. Both methods ignore the
 * element, attribute and conversion arguments. They forward to
 * RaltaVioResponsiveSizesConverter.Instance with no context or culture.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.CustomTypes;

namespace GarmeLin.RaltaVio.Code
{
    public class RaltaVioResponsiveSizesTypeConverter: IPatternCustomTypeConverter
    {
        public static readonly RaltaVioResponsiveSizesTypeConverter Instance = new RaltaVioResponsiveSizesTypeConverter();

        protected RaltaVioResponsiveSizesTypeConverter() { }

        public object FromString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion source, string strValue)
        {
            // The result is a RaltaVioResponsiveSizes, because that converter repackages what the
            // base converter parses.
            return RaltaVioResponsiveSizesConverter.Instance.ConvertFrom(null, null, strValue);
        }

        public string ToString(PatternInstanceElement element, SpecificationAttribute attribute, CustomTypeConversion target, object value)
        {
            // The cast relies on ConvertTo returning a string when the destination type is string.
            return (string)RaltaVioResponsiveSizesConverter.Instance.ConvertTo(null, null, value, typeof(string));
        }
    }
}
