// The type converter of LanviRaResponsiveSizes; its callers are TabularWebFormHelper (and 009's GarroTixInstanceVersionAdapter), which read the result "as LanviRaResponsiveSizes", as 009's K2BESResponsiveSizesConverter does for its own type.
using System.ComponentModel;
using System.Globalization;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Converter for LanviRaResponsiveSizes: the base converter parses the text, and ConvertFrom
    /// returns the parsed values in a LanviRaResponsiveSizes.
    /// </summary>
    public class LanviRaResponsiveSizesConverter : ResponsiveSizesConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ResponsiveSizes responsiveSizes = base.ConvertFrom(context, culture, value) as ResponsiveSizes;
            LanviRaResponsiveSizes result = new LanviRaResponsiveSizes();
            result.Values.Clear();
            result.Values.AddRange(responsiveSizes.Values);
            return result;
        }
    }
}
