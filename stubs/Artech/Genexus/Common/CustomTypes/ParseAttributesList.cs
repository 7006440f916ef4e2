// Stand-in for the host IDE SDK: a property value holding a list of attribute names.
namespace Artech.Genexus.Common.CustomTypes
{
    public class ParseAttributesList : ParseableString
    {
        public ParseAttributesList() { }

        public ParseAttributesList(string data) : base(data) { }

        public ParseAttributesList(ParseableString parseable) : base(parseable?.ToString()) { }
    }
}
