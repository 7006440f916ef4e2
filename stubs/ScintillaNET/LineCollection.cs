// Stand-in for ScintillaNET: the lines of the text.
namespace ScintillaNET
{
    public class LineCollection
    {
        readonly Scintilla m_scintilla;

        internal LineCollection(Scintilla scintilla)
        {
            m_scintilla = scintilla;
        }

        public int Count => m_scintilla.LineFromPosition(m_scintilla.TextLength) + 1;

        public Line this[int index] => new Line(m_scintilla, index);
    }
}
