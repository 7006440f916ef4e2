// Stand-in for the host IDE SDK: the parameter list written for an object call in a property.
namespace Artech.Genexus.Common.CustomTypes
{
    public class ObjectParametersType : ParseableString
    {
        public ObjectParametersType() { }

        public ObjectParametersType(string data) : base(data) { }

        public ObjectParametersType(ParseableString parseable) : base(parseable?.Parent, parseable?.Data) { }
    }
}
