// Stand-in for the host IDE SDK: an editor with a current position (e.g. a text editor's caret), which the IDE reads and sets.
namespace Artech.Common.Location
{
    public interface IPositionable
    {
        IPosition CurrentPosition { get; set; }
    }
}
