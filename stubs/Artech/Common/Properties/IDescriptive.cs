// Stand-in for the host IDE SDK: an item that describes itself in the property grid (its title, type and whether it may be edited).
namespace Artech.Common.Properties
{
    public interface IDescriptive
    {
        string Description { get; }
        string Type { get; }
        bool IsReadOnly { get; }
    }
}
