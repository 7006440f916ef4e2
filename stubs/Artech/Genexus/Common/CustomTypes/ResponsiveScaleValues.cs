// Stand-in for the host IDE SDK: the rows of a responsive table for one screen scale.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class ResponsiveScaleValues
    {
        public ResponsiveScale Scale { get; internal set; }

        public List<ResponsiveRowsValues> Rows { get; } = new List<ResponsiveRowsValues>();

        public bool DefaultLabelWidthIsDefault { get; internal set; } = true;

        public uint DefaultLabelWidthPercentage { get; internal set; }

        internal ResponsiveScaleValues Clone()
        {
            ResponsiveScaleValues copy = new ResponsiveScaleValues
            {
                Scale = Scale,
                DefaultLabelWidthIsDefault = DefaultLabelWidthIsDefault,
                DefaultLabelWidthPercentage = DefaultLabelWidthPercentage
            };
            copy.Rows.AddRange(Rows.Select(r => r.Clone()));
            return copy;
        }
    }
}
