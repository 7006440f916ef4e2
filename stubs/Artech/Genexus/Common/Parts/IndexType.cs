// Stand-in for the host IDE SDK: the kind of an index.
namespace Artech.Genexus.Common.Parts
{
    public enum IndexType
    {
        Primary,
    }
}
