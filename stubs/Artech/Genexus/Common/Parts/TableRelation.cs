// Stand-in for the host IDE SDK: a relation between tables (the related table).
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Parts
{
    public class TableRelation
    {
        public Table RelatedTable { get; set; }
    }
}
