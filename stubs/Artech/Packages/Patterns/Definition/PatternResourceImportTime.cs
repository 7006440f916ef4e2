// Stand-in for the host IDE SDK: when a pattern resource is imported into a model.
namespace Artech.Packages.Patterns.Definition
{
    public enum PatternResourceImportTime
    {
        OnDemand,
    }
}
