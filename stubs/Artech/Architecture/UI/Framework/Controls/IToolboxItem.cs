// Stand-in for the host IDE SDK: an item of the toolbox, dragged onto an editor.
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Controls
{
    public interface IToolboxItem
    {
        string Name { get; }
        Icon Image { get; }
        object DragDataObject { get; }
        ToolBoxAction Select();
    }
}
