// Stand-in for the host IDE SDK: a part holding source text.
namespace Artech.Architecture.Common.Objects
{
    public interface ISource
    {
        string Source { get; set; }
    }
}
