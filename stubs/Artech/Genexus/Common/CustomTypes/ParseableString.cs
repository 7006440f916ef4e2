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

        public ParseableString(Artech.Architecture.Common.Objects.KBObject parent, string data) : this(data)
        {
            Parent = parent;
        }

        /// <summary>The object the text belongs to (its variables and attributes are in scope).</summary>
        public Artech.Architecture.Common.Objects.KBObject Parent { get; set; }

        public string Data { get; set; } = string.Empty;

        public override string ToString() => Data;
    }
}
