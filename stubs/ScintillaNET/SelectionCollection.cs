// Stand-in for ScintillaNET: the editor's selections (the stand-in has one).
using System.Collections;
using System.Collections.Generic;

namespace ScintillaNET
{
    public class SelectionCollection : IEnumerable<Selection>
    {
        readonly Scintilla m_scintilla;

        internal SelectionCollection(Scintilla scintilla)
        {
            m_scintilla = scintilla;
        }

        public bool IsEmpty => m_scintilla.SelectionStart == m_scintilla.SelectionEnd;

        public IEnumerator<Selection> GetEnumerator()
        {
            yield return new Selection(m_scintilla.SelectionStart, m_scintilla.SelectionEnd);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
