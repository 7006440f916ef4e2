// Stand-in for the host IDE SDK: a value as the specifier sees it (the default one when none is set).
namespace Artech.Common.Properties
{
    public class SpecString
    {
        public static readonly SpecString Default = new SpecString(null);

        public SpecString(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public override string ToString() => Value;
    }
}
