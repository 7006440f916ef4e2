// Stand-in for the host IDE SDK: tells the document outliner which of its items are selected in the editor.
namespace Artech.Architecture.UI.Framework.Controls
{
    public interface IOutlinerSelectionResolver
    {
        int SelectionCount { get; }
        IOutlinerItem SelectionRoot { get; }
        bool IsSelected(IOutlinerItem item);
        bool ItemInSelectionPath(int nDeep, IOutlinerItem item);
    }
}
