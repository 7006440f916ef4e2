// Stand-in for ScintillaNET: a text style (font and colours) and the numbers of the predefined styles.
using System.Drawing;

namespace ScintillaNET
{
    public class Style
    {
        public const int Default = 32;
        public const int LineNumber = 33;

        public string Font { get; set; } = "Verdana";
        public int Size { get; set; } = 8;
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.White;
        public bool Bold { get; set; }
        public bool Italic { get; set; }

        internal void CopyFrom(Style other)
        {
            Font = other.Font;
            Size = other.Size;
            ForeColor = other.ForeColor;
            BackColor = other.BackColor;
            Bold = other.Bold;
            Italic = other.Italic;
        }
    }
}
