// Stand-in for the host IDE SDK: a text editor highlighting style, with the editor's default colours until set.
using System.Drawing;
using Artech.Architecture.UI.Framework.Language;

namespace Artech.FrameworkDE.Text
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle(string key)
        {
            Key = key;
        }

        public string Key { get; }
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.White;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
    }
}
