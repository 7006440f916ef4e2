// Stand-in for the host IDE SDK: a property value holding source text that is parsed on demand.
namespace Artech.Genexus.Common.CustomTypes
{
    public class ParseableString
    {
        public ParseableString() { }

        public ParseableString(string data)
        {
            Data = data;
        }

        public string Data { get; set; } = string.Empty;

        public override string ToString() => Data;
    }
}
