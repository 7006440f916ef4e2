// Stand-in for the host IDE SDK: the direction of an index member.
namespace Artech.Genexus.Common.Parts
{
    public enum IndexOrder
    {
        Ascending,
        Descending,
    }
}
