// Stand-in for ScintillaNET.Scintilla: a multi-line TextBox doing the text work of the Scintilla members the project calls (positions are character indexes), with grouped undo, a save point and per-character styles for a container lexer.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class Scintilla : TextBox
    {
        readonly Stack<string> m_undo = new Stack<string>();
        readonly Stack<string> m_redo = new Stack<string>();
        string m_lastText = "";
        string m_savePointText = "";
        bool m_atSavePoint = true;
        int m_undoActionDepth;
        bool m_undoActionRecorded;
        bool m_undoingOrRedoing;
        int[] m_styles = new int[0];
        int m_stylingPosition;
        int m_endStyled;

        public Scintilla()
        {
            Multiline = true;
            AcceptsTab = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Lines = new LineCollection(this);
            Selections = new SelectionCollection(this);
        }

        public event EventHandler<EventArgs> SavePointLeft;
        public event EventHandler<EventArgs> SavePointReached;
        public event EventHandler<StyleNeededEventArgs> StyleNeeded;

        public new LineCollection Lines { get; }
        public SelectionCollection Selections { get; }
        public StyleCollection Styles { get; } = new StyleCollection();
        public MarginCollection Margins { get; } = new MarginCollection();
        public MarkerCollection Markers { get; } = new MarkerCollection();
        public Lexer Lexer { get; set; } = Lexer.Null;
        public bool UseTabs { get; set; } = true;

        #region Positions

        public int SelectionEnd
        {
            get { return SelectionStart + SelectionLength; }
            set { Select(SelectionStart, Math.Max(0, value - SelectionStart)); }
        }

        /// <summary>
        /// The caret; setting it keeps the selection's start as the anchor.
        /// </summary>
        public int CurrentPosition
        {
            get { return SelectionEnd; }
            set
            {
                int anchor = SelectionStart;
                if (value >= anchor)
                    Select(anchor, value - anchor);
                else
                    Select(value, anchor - value);
            }
        }

        public int CurrentLine
        {
            get { return LineFromPosition(CurrentPosition); }
            set { GotoPosition(LineStart(value)); }
        }

        public void GotoPosition(int position)
        {
            Select(position, 0);
            ScrollToCaret();
        }

        public int LineFromPosition(int position)
        {
            string text = Text;
            int line = 0;
            for (int i = 0; i < position && i < text.Length; i++)
            {
                if (text[i] == '\n')
                    line++;
            }
            return line;
        }

        internal int LineStart(int line)
        {
            string text = Text;
            int position = 0;
            for (int i = 0; i < line; i++)
            {
                int next = text.IndexOf('\n', position);
                if (next < 0)
                    return text.Length;
                position = next + 1;
            }
            return position;
        }

        public int GetColumn(int position)
        {
            return position - LineStart(LineFromPosition(position));
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        public int WordStartPosition(int position, bool onlyWordCharacters)
        {
            string text = Text;
            while (position > 0 && IsWordChar(text[position - 1]))
                position--;
            return position;
        }

        public int WordEndPosition(int position, bool onlyWordCharacters)
        {
            string text = Text;
            while (position < text.Length && IsWordChar(text[position]))
                position++;
            return position;
        }

        public string GetWordFromPosition(int position)
        {
            int start = WordStartPosition(position, true);
            return GetTextRange(start, WordEndPosition(position, true) - start);
        }

        public int GetCharAt(int position)
        {
            string text = Text;
            return position >= 0 && position < text.Length ? text[position] : 0;
        }

        public string GetTextRange(int position, int length)
        {
            return Text.Substring(position, length);
        }

        #endregion

        #region Editing and undo

        public void InsertText(int position, string text)
        {
            Edit(position, 0, text);
        }

        public void DeleteRange(int position, int length)
        {
            Edit(position, length, "");
        }

        public void ReplaceSelection(string text)
        {
            int start = SelectionStart;
            Edit(start, SelectionLength, text);
            Select(start + text.Length, 0);
        }

        /// <summary>
        /// Replaces length characters at position with text; a selection after the edit moves with the
        /// text it was on.
        /// </summary>
        void Edit(int position, int length, string text)
        {
            int delta = text.Length - length;
            Func<int, int> map = p => p >= position + length ? p + delta : (p > position ? position : p);
            int start = map(SelectionStart);
            int end = map(SelectionEnd);
            Text = Text.Remove(position, length).Insert(position, text);
            Select(start, end - start);
        }

        /// <summary>
        /// Changes between BeginUndoAction and EndUndoAction are undone together.
        /// </summary>
        public void BeginUndoAction()
        {
            if (m_undoActionDepth++ == 0)
                m_undoActionRecorded = false;
        }

        public void EndUndoAction()
        {
            if (m_undoActionDepth > 0)
                m_undoActionDepth--;
        }

        public new bool CanUndo => m_undo.Count > 0;

        public bool CanRedo => m_redo.Count > 0;

        public new void Undo()
        {
            if (CanUndo)
                Restore(m_undo.Pop(), m_redo);
        }

        public void Redo()
        {
            if (CanRedo)
                Restore(m_redo.Pop(), m_undo);
        }

        void Restore(string text, Stack<string> other)
        {
            other.Push(Text);
            m_undoingOrRedoing = true;
            try
            {
                Text = text;
            }
            finally
            {
                m_undoingOrRedoing = false;
            }
        }

        /// <summary>
        /// Forgets the undo history and takes the current text as saved.
        /// </summary>
        public void EmptyUndoBuffer()
        {
            m_undo.Clear();
            m_redo.Clear();
            SetSavePoint();
        }

        public void SetSavePoint()
        {
            m_savePointText = Text;
            UpdateSavePoint();
        }

        void UpdateSavePoint()
        {
            bool atSavePoint = Text == m_savePointText;
            if (atSavePoint == m_atSavePoint)
                return;
            m_atSavePoint = atSavePoint;
            if (atSavePoint)
                SavePointReached?.Invoke(this, EventArgs.Empty);
            else
                SavePointLeft?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every change (typed or made through the members above) is recorded for undo, keeps the
        /// styles of the text before it, and asks a container lexer to style the rest.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            string text = Text;
            if (!m_undoingOrRedoing && (m_undoActionDepth == 0 || !m_undoActionRecorded))
            {
                m_undo.Push(m_lastText);
                m_redo.Clear();
                m_undoActionRecorded = m_undoActionDepth > 0;
            }

            int unchanged = 0;
            while (unchanged < text.Length && unchanged < m_lastText.Length && text[unchanged] == m_lastText[unchanged])
                unchanged++;
            Array.Resize(ref m_styles, text.Length);
            m_endStyled = Math.Min(m_endStyled, unchanged);
            m_lastText = text;

            base.OnTextChanged(e);
            UpdateSavePoint();
            if (Lexer == Lexer.Container && m_endStyled < text.Length)
                StyleNeeded?.Invoke(this, new StyleNeededEventArgs(text.Length));
        }

        #endregion

        #region Styles

        public void StyleResetDefault()
        {
            Styles.ResetDefault();
        }

        /// <summary>
        /// Copies the Default style to every other style.
        /// </summary>
        public void StyleClearAll()
        {
            Styles.ClearAll();
        }

        public void StartStyling(int position)
        {
            m_stylingPosition = position;
        }

        public void SetStyling(int length, int style)
        {
            for (int i = m_stylingPosition; i < m_stylingPosition + length && i < m_styles.Length; i++)
                m_styles[i] = style;
            m_stylingPosition += length;
            m_endStyled = Math.Min(m_stylingPosition, m_styles.Length);
        }

        public int GetEndStyled()
        {
            return m_endStyled;
        }

        public int GetStyleAt(int position)
        {
            return position >= 0 && position < m_styles.Length ? m_styles[position] : 0;
        }

        #endregion
    }
}
