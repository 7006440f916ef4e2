// Stand-in for the host IDE SDK: a line and character position in a text.
namespace Artech.Common.Location
{
    public class TextPosition : IPosition
    {
        public TextPosition() : this(1, 1) { }

        public TextPosition(int line, int @char)
        {
            Line = line;
            Char = @char;
        }

        public int Line { get; set; }
        public int Char { get; set; }
        public virtual string Description => "line " + Line + ", position " + Char;
    }
}
