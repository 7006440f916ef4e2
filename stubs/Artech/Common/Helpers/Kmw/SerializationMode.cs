// Stand-in for the host IDE SDK: how much of an object a serialization writes (an option of the serialization context).
namespace Artech.Common.Helpers.Kmw
{
    public enum SerializationMode
    {
        CONCRETE_LISTED_METADATA
    }
}
