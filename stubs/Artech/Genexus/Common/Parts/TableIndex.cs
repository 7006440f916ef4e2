// Stand-in for the host IDE SDK: an index of a table.
namespace Artech.Genexus.Common.Parts
{
    public class TableIndex
    {
        public TableIndex(Index index)
        {
            Index = index;
        }

        public Index Index { get; }
    }
}
