// Stand-in for ScintillaNET: a line marker's symbol and colours.
using System.Drawing;

namespace ScintillaNET
{
    public class Marker
    {
        public MarkerSymbol Symbol { get; set; }
        public Color ForeColor { get; private set; }
        public Color BackColor { get; private set; }

        public void SetForeColor(Color color)
        {
            ForeColor = color;
        }

        public void SetBackColor(Color color)
        {
            BackColor = color;
        }
    }
}
