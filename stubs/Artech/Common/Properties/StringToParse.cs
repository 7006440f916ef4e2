// Stand-in for the host IDE SDK: a text value that is source to be parsed.
namespace Artech.Common.Properties
{
    public class StringToParse
    {
        public StringToParse(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public override string ToString() => Value;
    }
}
