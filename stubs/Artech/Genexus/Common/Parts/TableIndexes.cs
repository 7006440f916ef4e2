// Stand-in for the host IDE SDK: the indexes of a table.
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class TableIndexes
    {
        public List<TableIndex> Indexes { get; } = new List<TableIndex>();
    }
}
