// Stand-in for the host IDE SDK: the state of an export being written (its options by name).
using System.Collections.Generic;

namespace Artech.Common.Helpers.Kmw
{
    public class SerializationContext : Dictionary<string, object>
    {
    }
}
