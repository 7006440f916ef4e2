// Stand-in for the host IDE SDK: what an SDT item is used for in a control (its description).
namespace Artech.Genexus.Common.Parts
{
    public enum SDTItemUsage
    {
        Description = 1,
    }
}
