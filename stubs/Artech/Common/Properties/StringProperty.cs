// Stand-in for the host IDE SDK: a property with its value written as text.
namespace Artech.Common.Properties
{
    public class StringProperty
    {
        public StringProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }
}
