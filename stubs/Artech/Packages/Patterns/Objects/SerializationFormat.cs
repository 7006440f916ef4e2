// Stand-in for the host IDE SDK: the XML form pattern elements are read from.
namespace Artech.Packages.Patterns.Objects
{
    public enum SerializationFormat
    {
        Internal,
        Neutral,
        Web,
    }
}
