// Stand-in for the host IDE SDK: one row of cells of a responsive table.
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class ResponsiveRowsValues
    {
        public List<ResponsiveCellValues> Cells { get; } = new List<ResponsiveCellValues>();

        internal ResponsiveRowsValues Clone()
        {
            ResponsiveRowsValues copy = new ResponsiveRowsValues();
            copy.Cells.AddRange(Cells.Select(c => c.Clone()));
            return copy;
        }
    }
}
