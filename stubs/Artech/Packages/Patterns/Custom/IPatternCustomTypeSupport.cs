// Stand-in for the host IDE SDK: the converters and editors of a pattern's own attribute types, by type id.
namespace Artech.Packages.Patterns.Custom
{
    public interface IPatternCustomTypeSupport
    {
        IPatternCustomTypeConverter GetTypeConverter(string typeId);
        IPatternCustomTypeEditor GetTypeEditor(string typeId);
    }

    /// <summary>Turns a custom-typed attribute's stored text into its value and back.</summary>
    public interface IPatternCustomTypeConverter { }

    /// <summary>Edits a custom-typed attribute.</summary>
    public interface IPatternCustomTypeEditor { }

    /// <summary>No custom types of the pattern's own.</summary>
    public class PatternCustomTypeSupport : IPatternCustomTypeSupport
    {
        public virtual IPatternCustomTypeConverter GetTypeConverter(string typeId) => null;
        public virtual IPatternCustomTypeEditor GetTypeEditor(string typeId) => null;
    }
}
