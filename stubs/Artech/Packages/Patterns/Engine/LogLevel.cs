// Stand-in for the host IDE SDK: how much a pattern's build writes to the output: errors only, or also each object as
// it is saved.
namespace Artech.Packages.Patterns.Engine
{
    public enum LogLevel
    {
        Error,
        Minor
    }
}
