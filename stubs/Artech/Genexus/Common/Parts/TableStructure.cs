// Stand-in for the host IDE SDK: the structure of a table (its key), as the levels of the transactions that store it define it.
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class TableStructure
    {
        public TableStructure(IEnumerable<Artech.Genexus.Common.Objects.Attribute> primaryKey)
        {
            PrimaryKey = new List<Artech.Genexus.Common.Objects.Attribute>(primaryKey);
        }

        /// <summary>The table's key attributes.</summary>
        public List<Artech.Genexus.Common.Objects.Attribute> PrimaryKey { get; }
    }
}
