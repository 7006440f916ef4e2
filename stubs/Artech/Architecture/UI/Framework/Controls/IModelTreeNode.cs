// Stand-in for the host IDE SDK: a node of a model tree (e.g. the preferences tree).
namespace Artech.Architecture.UI.Framework.Controls
{
    public interface IModelTreeNode
    {
        string Text { get; }
        object Data { get; }
        bool HasChildren { get; }
    }
}
