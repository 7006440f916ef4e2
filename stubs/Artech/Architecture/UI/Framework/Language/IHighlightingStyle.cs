// Stand-in for the host IDE SDK: how one kind of token is shown in the text editor.
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Language
{
    public interface IHighlightingStyle
    {
        string Key { get; }
        Color ForeColor { get; }
        Color BackColor { get; }
        bool Bold { get; }
        bool Italic { get; }
    }
}
