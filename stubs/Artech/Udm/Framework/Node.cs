// Stand-in for the host IDE SDK: a node of a model tree.
namespace Artech.Udm.Framework
{
    public class Node
    {
    }
}
