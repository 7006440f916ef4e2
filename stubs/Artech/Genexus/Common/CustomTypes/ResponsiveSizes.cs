// Stand-in for the host IDE SDK: responsive sizes of a table, a list of rows of cells per screen scale.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    [TypeConverter(typeof(ResponsiveSizesConverter))]
    public class ResponsiveSizes
    {
        private static readonly ResponsiveScale[] Scales = { ResponsiveScale.xs, ResponsiveScale.sm, ResponsiveScale.md, ResponsiveScale.lg };

        public ResponsiveSizes()
        {
            Values = new List<ResponsiveScaleValues>();
        }

        public List<ResponsiveScaleValues> Values { get; private set; }

        /// <summary>
        /// Gives every scale, from xs up to lg, a row per entry of rowCells with that many cells.
        /// A cell without width or offset takes them from the same cell of the next smaller scale
        /// (xs from the entry with no scale). Existing rows and cells are kept.
        /// </summary>
        public void PropagateDefaults(int[] rowCells)
        {
            ResponsiveScaleValues smaller = Values.FirstOrDefault(v => v.Scale == ResponsiveScale.None);
            foreach (ResponsiveScale scale in Scales)
            {
                ResponsiveScaleValues values = Values.FirstOrDefault(v => v.Scale == scale);
                if (values == null)
                {
                    values = new ResponsiveScaleValues { Scale = scale };
                    Values.Add(values);
                }
                for (int row = 0; row < rowCells.Length; row++)
                {
                    if (values.Rows.Count <= row)
                        values.Rows.Add(new ResponsiveRowsValues());
                    List<ResponsiveCellValues> cells = values.Rows[row].Cells;
                    for (int column = 0; column < rowCells[row]; column++)
                    {
                        if (cells.Count <= column)
                            cells.Add(new ResponsiveCellValues());
                        if (smaller != null && row < smaller.Rows.Count && column < smaller.Rows[row].Cells.Count)
                        {
                            ResponsiveCellValues from = smaller.Rows[row].Cells[column];
                            cells[column].Width = cells[column].Width ?? from.Width;
                            cells[column].Offset = cells[column].Offset ?? from.Offset;
                        }
                    }
                }
                smaller = values;
            }
        }

        /// <summary>
        /// A deep copy, of the same type.
        /// </summary>
        public ResponsiveSizes Clone()
        {
            ResponsiveSizes copy = (ResponsiveSizes)MemberwiseClone();
            copy.Values = Values.Select(v => v.Clone()).ToList();
            return copy;
        }
    }
}
