// Stand-in for the host IDE SDK: what the instance editor is handed to create a pattern's elements; the host hands
// it in, and the editor passes it on.
namespace Artech.Packages.Patterns.UI.Editor
{
    public interface IPatternElementFactory
    {
    }
}
