// Stand-in for the host IDE SDK: an item of the document outliner tree.
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Controls
{
    public interface IOutlinerItem
    {
        string Text { get; }
        Image Image { get; }
        bool HasChildren { get; }
        IOutlinerItem[] Children { get; }
        void OnSelect();
        void OnMouseEnter();
        void OnMouseLeave();
    }
}
