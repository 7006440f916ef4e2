// Stand-in for the host IDE SDK: the editor kind of a custom-typed attribute that is edited by the UI type
// editor the pattern registers for its type (K2BESPattern registers one for ResponsiveSizes).
namespace Artech.Packages.Patterns.Custom
{
    public class PatternCustomTypeEditorKindCustom : IPatternCustomTypeEditor
    {
    }
}
