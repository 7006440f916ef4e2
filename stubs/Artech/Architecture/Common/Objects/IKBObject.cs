// Stand-in for the host IDE SDK: what every knowledge base object offers.
using Artech.Udm.Framework;

namespace Artech.Architecture.Common.Objects
{
    public interface IKBObject
    {
        string Name { get; }
        EntityKey Key { get; }
        KBModel Model { get; }
        Module Module { get; }
        KBObject Object { get; }
    }
}
