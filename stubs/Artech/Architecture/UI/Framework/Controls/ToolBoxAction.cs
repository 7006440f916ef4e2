// Stand-in for the host IDE SDK: what the toolbox does after an item was selected.
namespace Artech.Architecture.UI.Framework.Controls
{
    public enum ToolBoxAction
    {
        Restore
    }
}
