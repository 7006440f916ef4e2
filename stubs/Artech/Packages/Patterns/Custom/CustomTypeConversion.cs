// Stand-in for the host IDE SDK: what a custom type's value is converted for: the stored instance or the editor.
namespace Artech.Packages.Patterns.Custom
{
    public enum CustomTypeConversion
    {
        Storage,
        Editor
    }
}
