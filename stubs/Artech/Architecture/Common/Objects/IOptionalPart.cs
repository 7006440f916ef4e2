// Stand-in for the host IDE SDK: a part that an object may go without (it is left out, neither opened nor stored, while it says so).
namespace Artech.Architecture.Common.Objects
{
    public interface IOptionalPart
    {
        bool ShouldIgnorePart();
    }
}
