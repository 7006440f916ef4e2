// Stand-in for the host IDE SDK: an attribute of an element type in a pattern's definition (its name, type and
// default as text), handed to a custom type's converter with the value it converts.
namespace Artech.Packages.Patterns.Specification
{
    public class SpecificationAttribute
    {
        public SpecificationAttribute(string name, string type, string defaultValue)
        {
            Name = name;
            Type = type;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public string Type { get; }
        public string DefaultValue { get; }
    }
}
