// Stand-in for the host IDE SDK: where a new object is created (its model and the object it goes under).
namespace Artech.Architecture.Common.Objects
{
    public interface IKBObjectParent
    {
        KBModel Model { get; }

        KBObject Object { get; }
    }
}
