// Stand-in for ScintillaNET: one line of the text, read live from the editor.
namespace ScintillaNET
{
    public class Line
    {
        readonly Scintilla m_scintilla;

        internal Line(Scintilla scintilla, int index)
        {
            m_scintilla = scintilla;
            Index = index;
        }

        public int Index { get; }

        public int Position => m_scintilla.LineStart(Index);

        /// <summary>
        /// The start of the next line (after this line's end of line), or the text length on the last
        /// line.
        /// </summary>
        public int EndPosition => Index + 1 < m_scintilla.Lines.Count ? m_scintilla.LineStart(Index + 1) : m_scintilla.TextLength;

        /// <summary>
        /// The line's text with its end of line characters.
        /// </summary>
        public string Text => m_scintilla.GetTextRange(Position, EndPosition - Position);
    }
}
