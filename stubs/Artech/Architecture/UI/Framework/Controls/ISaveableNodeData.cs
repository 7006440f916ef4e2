// Stand-in for the host IDE SDK: data of a tree node that is saved when the node's changes are saved.
namespace Artech.Architecture.UI.Framework.Controls
{
    public interface ISaveableNodeData
    {
        void Save();
    }
}
