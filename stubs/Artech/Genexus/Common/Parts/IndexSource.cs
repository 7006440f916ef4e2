// Stand-in for the host IDE SDK: where an index comes from (defined regularly or added by the user).
namespace Artech.Genexus.Common.Parts
{
    public enum IndexSource
    {
        Regular,
    }
}
