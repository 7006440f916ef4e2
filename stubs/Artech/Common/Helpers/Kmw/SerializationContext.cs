// Stand-in for the host IDE SDK: the state of an export being written.
namespace Artech.Common.Helpers.Kmw
{
    public class SerializationContext
    {
    }
}
