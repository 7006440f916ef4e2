// Stand-in for the host IDE SDK: the kind of change made to an item.
namespace Artech.Common
{
    public enum Modification
    {
        Assign,
    }
}
