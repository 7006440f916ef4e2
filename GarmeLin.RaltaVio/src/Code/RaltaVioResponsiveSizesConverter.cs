/*
 * Converts responsive-size settings for the RaltaVio pattern. Parsing and formatting are left to
 * the base ResponsiveSizesConverter. ConvertFrom then copies the parsed entries into a new
 * RaltaVioResponsiveSizes, so callers get the package's own type instead of the base
 * ResponsiveSizes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.RaltaVio.Code
{
    public class RaltaVioResponsiveSizesConverter : ResponsiveSizesConverter
    {
        /// <summary>
        /// Shared singleton; the protected constructor stops outside code from creating more
        /// instances, while still allowing subclasses.
        /// </summary>
        public static readonly RaltaVioResponsiveSizesConverter Instance = new RaltaVioResponsiveSizesConverter();
        protected RaltaVioResponsiveSizesConverter() { }

        /// <summary>
        /// This override, CanConvertTo and ConvertTo add nothing, so checks and formatting behave
        /// exactly as in the base class.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            ResponsiveSizes responsiveSizes = base.ConvertFrom(context, culture, value) as ResponsiveSizes;
            RaltaVioResponsiveSizes p = new RaltaVioResponsiveSizes();
            // Cleared first so the new object holds exactly the parsed entries and none of
            // whatever its constructor put there.
            p.Values.Clear();
            p.Values.AddRange(responsiveSizes.Values);
            return p;
        }

    }




}
