/*
 * Hosts a MyScintilla control as an editor for a SourcePart's Source text, with syntax colouring
 * done by the nested DefaultLexer. Initialize builds and styles the control once from
 * TextEditorConfiguration, loads the text, clears the undo history and subscribes to Scintilla's
 * save-point events and the part's AfterSave. The dirty flag follows Scintilla's save point:
 * leaving it marks the editor and document dirty, reaching it clears them, and AfterSave sets a
 * new save point. UpdateData writes the text back into the part only while dirty. Exec and
 * QueryState send undo, redo, save, comment toggling and open-object commands to the control, and
 * QueryState also pushes the object under the caret into the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ScintillaNET;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Common.Framework.Commands;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.ObjectParts;
using Artech.Udm.Framework;

namespace LanviRa.Utils.UI
{
    public class SourceUIEditor : BaseEditor, IPositionable
    {
        /// <summary>
        /// The CurrentPosition getter refills and returns this one instance, so a caller that keeps
        /// the returned object sees it change on later reads.
        /// </summary>
        readonly TextPosition m_CurrentPosition = new TextPosition();
        MyScintilla m_Scintilla;
        /// <summary>
        /// Mirrors Scintilla's save-point state; it is written through the Dirty property so that
        /// Document.Dirty follows it.
        /// </summary>
        bool m_Dirty;
        DefaultLexer m_Lexer;

        private SourcePart SourcePart
        {
            get { return DocumentPart.Part as SourcePart; }
        }

        private KBModel Model
        {
            get { return SourcePart.Model; }
        }

        private DefaultLexer Lexer
        {
            get
            {
                // Built once, on first use by StyleNeeded, from the part's keywords; keyword
                // changes made after that are not picked up.
                if (m_Lexer == null)
                {
                    m_Lexer = new DefaultLexer(SourcePart.Keywords.OrderBy(x => x));
                }
                return m_Lexer;
            }
        }

        #region Methods
        /// <summary>
        /// Each recognised command is run on the control, and then base.Exec still runs, and its
        /// result is what is returned.
        /// </summary>
        public override bool Exec(CommandKey cmdKey, CommandData commandData)
        {
            if (cmdKey == CommandKeys.Core.Redo)
            {
                m_Scintilla.Redo();
            }
            else if (cmdKey == CommandKeys.Core.Undo)
            {
                m_Scintilla.Undo();
            }
            else if (cmdKey == CommandKeys.TextEditor.CommentSelection)
            {
                CommentLines();
            }
            else if (cmdKey == CommandKeys.TextEditor.UncommentSelection)
            {
                UncommentLines();
            }
            else if (cmdKey == CommandKeys.Core.OpenSelectedObject)
            {
                // A null object at the caret reaches OpenObject, which then does nothing.
                m_Scintilla.OpenObject(this.ObjectAtCaret(commandData));
            }
            return base.Exec(cmdKey, commandData);
        }

        public override bool QueryState(CommandKey cmdKey, CommandData commandData, ref CommandStatus status)
        {
            // Computed on every state query, before the command is examined, so the selection
            // below is refreshed for any command key.
            var objAtCaret = this.ObjectAtCaret(commandData);

            // update selected object bowser
            if (objAtCaret != null && m_Selection.SelectedObject != objAtCaret)
            {
                m_Selection.SetSelection(objAtCaret, null);
            }

            if (cmdKey == CommandKeys.Core.Redo)
            {
                status.Enable(m_Scintilla.CanRedo);
                return true;
            }
            else if (cmdKey == CommandKeys.Core.Undo)
            {
                status.Enable(m_Scintilla.CanUndo);
                return true;
            }
            else if (cmdKey == CommandKeys.Core.Save)
            {
                status.Enable(this.Dirty);
                // Unlike the other branches, this one returns the dirty flag, so it returns false
                // when there is nothing to save.
                return this.Dirty;
            }
            else if (cmdKey == CommandKeys.TextEditor.CommentSelection || cmdKey == CommandKeys.TextEditor.UncommentSelection)
            {
                status.Enable(true);
                return true;
            }
            else if (cmdKey == CommandKeys.Core.OpenSelectedObject)
            {
                bool enabled = objAtCaret != null;
                status.Enable(enabled);
                return enabled;
            }

            return base.QueryState(cmdKey, commandData, ref status);
        }

        /// <summary>
        /// Answers only when the command context is a SourceUIEditor, and then reads this editor's
        /// control using this part's model; any other context gives null.
        /// </summary>
        private KBObject ObjectAtCaret(CommandData commandData)
        {
            if (commandData.Context is SourceUIEditor)
            {
                return m_Scintilla.ObjectAtCaret(Model);
            }
            return null;
        }

        /// <summary>
        /// Returning true marks Ctrl+S as processed, so base.ProcessCmdKey is skipped while the
        /// text matches the save point.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            // nothing to save: swallow Ctrl+S
            if (keyData == (Keys.Control | Keys.S) && !Dirty)
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void CommentLines()
        {
            // Sentinels that stay unchanged when no lines are yielded, in which case the selection
            // is left alone.
            int firstPos = int.MaxValue;
            int lastPos = int.MinValue;

            m_Scintilla.BeginUndoAction();
            // ToList collects the lines before any insert, so the lazy GetSelectedLines does not
            // enumerate while the text is being edited.
            foreach (ScintillaNET.Line line in GetSelectedLines().ToList())
            {
                // Prefixing "//" at column 0 puts the marker before any indentation, and the
                // inserts form one undo step.
                m_Scintilla.InsertText(line.Position, "//");
                firstPos = Math.Min(firstPos, line.Position);
                lastPos = Math.Max(lastPos, line.EndPosition);
            }
            m_Scintilla.EndUndoAction();

            if (firstPos != int.MaxValue && lastPos != int.MinValue)
            {
                // Reselects from the start of the first commented line to the end of the last one.
                m_Scintilla.SelectionStart = firstPos;
                m_Scintilla.SelectionEnd = lastPos;
                // keep the caret before the line break, unless it is the last line
                bool isLastLine = m_Scintilla.LineFromPosition(lastPos) == m_Scintilla.Lines.Count - 1;
                // Subtracting 2 steps back over a two-character line break: with lastPos 120 on a
                // line that is not the last, the caret ends at 118.
                m_Scintilla.CurrentPosition = lastPos - (isLastLine ? 0 : 2);
            }
        }

        private void UncommentLines()
        {
            // Matches optional leading whitespace followed by "//"; group 1 gives the offset of
            // the slashes inside the line text.
            var commentPrefix = new Regex(@"^\s*(//)");

            m_Scintilla.BeginUndoAction();
            // The lines are collected before any edit, so the selection is compared against
            // the unshifted line starts.
            foreach (ScintillaNET.Line line in GetSelectedLines().ToList())
            {
                Match match = commentPrefix.Match(line.Text);
                if (match.Success)
                {
                    // For a line "\t// x", group 1 starts at index 1, so the two slashes at line
                    // start + 1 are removed and the tab is kept.
                    m_Scintilla.DeleteRange(line.Position + match.Groups[1].Index, 2);
                }
            }
            m_Scintilla.EndUndoAction();
        }

        /// <summary>
        /// Yields, for each selection, the lines from its start line to its end line; the result is
        /// lazy, so callers copy it first.
        /// </summary>
        private IEnumerable<ScintillaNET.Line> GetSelectedLines()
        {
            bool noSelection = m_Scintilla.Selections.IsEmpty;
            foreach (ScintillaNET.Selection selection in m_Scintilla.Selections)
            {
                int startLine = m_Scintilla.LineFromPosition(selection.Start);
                int selectionEnd = selection.End;
                int endLine = m_Scintilla.LineFromPosition(selectionEnd);
                for (int i = startLine; i <= endLine; i++)
                {
                    if (selectionEnd > m_Scintilla.Lines[i].Position || noSelection)
                    {
                        yield return m_Scintilla.Lines[i];
                    }
                }
            }
        }

        #endregion

        #region BaseEditor Members
        /// <summary>
        /// base.Initialize and InitializeComponent run on every call, but the control is built only
        /// once because of the null check.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeComponent();

            if (m_Scintilla == null)
            {
                // Setup Scintilla editor
                m_Scintilla = new MyScintilla()
                {
                    BorderStyle = BorderStyle.None,
                    Dock = DockStyle.Fill,
                    Lexer = ScintillaNET.Lexer.Container
                };

                Margin marginNumbers = m_Scintilla.Margins[1];
                Margin marginMarkers = m_Scintilla.Margins[2];
                // Margin 0 holds indicators, margin 1 line numbers and margin 2 line markers.
                Margin marginIndicators = m_Scintilla.Margins[0];

                const int MARKER_NUMBER = 0;
                // The masks 1u << 0 = 1 and 1u << 1 = 2 let each symbol margin show only its own
                // marker.
                const int MARKER_INDICATOR = 1;

                // The default style must be set before StyleClearAll, which copies it to every
                // style, and the token styles must be set after it or they would be overwritten.
                m_Scintilla.StyleResetDefault();
                m_Scintilla.Styles[Style.Default].Font = TextEditorConfiguration.Font.Name;
                // The cast truncates a fractional size, so a 9.75-point font becomes 9.
                m_Scintilla.Styles[Style.Default].Size = (int)TextEditorConfiguration.Font.SizeInPoints;
                m_Scintilla.Styles[Style.Default].ForeColor = TextEditorConfiguration.DefaultTextStyle.ForeColor;
                m_Scintilla.Styles[Style.Default].BackColor = TextEditorConfiguration.DefaultTextStyle.BackColor;

                m_Scintilla.StyleClearAll();

                if (TextEditorConfiguration.ShowLineNumbers)
                {
                    // Configure the line number margins
                    marginNumbers.Type = MarginType.Number;
                    marginNumbers.Width = TextEditorConfiguration.LineNumbersWidth;

                    m_Scintilla.Styles[Style.LineNumber].ForeColor = m_Scintilla.Styles[Style.Default].ForeColor;
                    m_Scintilla.Styles[Style.LineNumber].BackColor = m_Scintilla.Styles[Style.Default].BackColor;

                    // Configure the line markers margin
                    marginMarkers.Type = MarginType.Symbol;
                    // A 2-pixel strip beside the line numbers.
                    marginMarkers.Width = 2;
                    marginMarkers.Mask = 1u << MARKER_NUMBER;
                    m_Scintilla.Markers[MARKER_NUMBER].Symbol = MarkerSymbol.Empty;
                    m_Scintilla.Markers[MARKER_NUMBER].SetForeColor(Color.LawnGreen);
                    m_Scintilla.Markers[MARKER_NUMBER].SetBackColor(Color.LawnGreen);
                }
                else
                {
                    // Don't configure the line margins
                    marginNumbers.Width = 0;
                    // A width of 0 hides a margin.
                    marginMarkers.Width = 0;
                }

                if (TextEditorConfiguration.ShowIndicatorMargin)
                {
                    // 3rd margin 16px width
                    marginIndicators.Type = MarginType.Symbol;
                    marginIndicators.Width = 16;
                    marginIndicators.Mask = 1u << MARKER_INDICATOR;
                    m_Scintilla.Markers[MARKER_INDICATOR].Symbol = MarkerSymbol.Empty;
                    m_Scintilla.Markers[MARKER_INDICATOR].SetForeColor(Color.Gray);
                    m_Scintilla.Markers[MARKER_INDICATOR].SetBackColor(Color.Gray);
                }
                else
                {
                    // Don't configure the indicator margin
                    marginIndicators.Width = 0;
                }

                // Configure the text styles
                m_Scintilla.Styles[DefaultLexer.StyleDefault].ForeColor = TextEditorConfiguration.DefaultTextStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleKeyword].ForeColor = TextEditorConfiguration.KeywordTextStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleIdentifier].ForeColor = Color.Teal;
                m_Scintilla.Styles[DefaultLexer.StyleNumber].ForeColor = TextEditorConfiguration.NumericConstantStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleString].ForeColor = TextEditorConfiguration.StringConstantStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleComment].ForeColor = TextEditorConfiguration.CommentTextStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleVariable].ForeColor = TextEditorConfiguration.VariableTextStyle.ForeColor;
                m_Scintilla.Styles[DefaultLexer.StyleVariable].Italic = TextEditorConfiguration.VariableTextStyle.HighlightingStyle.Italic;
                m_Scintilla.Styles[DefaultLexer.StyleVariable].BackColor = TextEditorConfiguration.VariableTextStyle.HighlightingStyle.BackColor;
                m_Scintilla.Styles[DefaultLexer.StyleVariable].Bold = TextEditorConfiguration.VariableTextStyle.HighlightingStyle.Bold;

                m_Scintilla.UseTabs = true;
                m_Scintilla.Text = this.SourcePart.Source;
                m_Scintilla.ReadOnly = ReadOnly;

                // Clearing the undo history makes loading the text impossible to undo, and
                // Scintilla also sets the save point here. m_Dirty is set directly, so
                // Document.Dirty is not touched.
                m_Scintilla.EmptyUndoBuffer();
                m_Dirty = false;

                // Handlers are attached after the text is loaded, so the load does not reach
                // Scintilla_SavePointLeft.
                m_Scintilla.SavePointLeft += new EventHandler<EventArgs>(Scintilla_SavePointLeft);
                m_Scintilla.SavePointReached += new EventHandler<EventArgs>(Scintilla_SavePointReached);
                m_Scintilla.StyleNeeded += new EventHandler<StyleNeededEventArgs>(Scintilla_StyleNeeded);
                // The AfterSave subscription is the one that Dispose removes.
                SourcePart.AfterSave += new EventHandler<EntityEventArgs>(SourcePart_AfterSave);

                Controls.Add(m_Scintilla);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Scintilla != null)
            {
                // Removing a new delegate for the same method and target detaches the handler
                // added in Initialize, because delegates compare equal by target and method.
                SourcePart.AfterSave -= new EventHandler<EntityEventArgs>(SourcePart_AfterSave);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "SourceUIEditor";
            this.ResumeLayout(false);
        }

        void SourcePart_AfterSave(object sender, EntityEventArgs e)
        {
            // Marks the current text as saved; Scintilla then raises SavePointReached, which
            // clears Dirty.
            m_Scintilla.SetSavePoint();
        }

        /// <summary>
        /// Styles from the end of the text already styled up to e.Position; despite its name,
        /// lengthToStyle is an end position and is passed as Style's endPos.
        /// </summary>
        void Scintilla_StyleNeeded(object sender, StyleNeededEventArgs e)
        {
            int startPos = m_Scintilla.GetEndStyled();
            int lengthToStyle = e.Position;

            Lexer.Style(m_Scintilla, startPos, lengthToStyle);
        }

        void Scintilla_SavePointReached(object sender, EventArgs e)
        {
            Dirty = false;
        }

        void Scintilla_SavePointLeft(object sender, EventArgs e)
        {
            Dirty = true;
        }

        public override bool ReadOnly { get; set; }

        public bool Dirty
        {
            get { return m_Dirty; }
            set
            {
                m_Dirty = value;
                // Every change is pushed to the hosting document's dirty flag as well.
                Document.Dirty = m_Dirty;
            }
        }

        public IPosition CurrentPosition
        {
            get
            {
                // lines are 0 based
                m_CurrentPosition.Line = m_Scintilla.CurrentLine + 1;
                m_CurrentPosition.Char = m_Scintilla.GetColumn(m_Scintilla.CurrentPosition);
                return m_CurrentPosition;
            }

            set
            {
                TextPosition tpos = value as TextPosition;
                if (tpos != null)
                {
                    // lines are 0 based
                    m_Scintilla.CurrentLine = tpos.Line - 1;
                    m_Scintilla.GotoPosition(m_Scintilla.CurrentPosition + tpos.Char - 1);
                }
            }
        }

        public override void UpdateData()
        {
            // When clean, nothing is written back and base.UpdateData is not called.
            if (Dirty)
            {
                SourcePart.Source = m_Scintilla.Text;
                Document.Dirty = true;
                base.UpdateData();
            }
        }
        #endregion

        /// <summary>
        /// Colours text with a character-by-character state machine. StartStyling sets the start,
        /// and each SetStyling call colours the next length characters, so tokens must be styled
        /// strictly in order.
        /// </summary>
        public class DefaultLexer
        {
            public const int StyleDefault = 0;
            public const int StyleKeyword = 1;
            public const int StyleIdentifier = 2;
            public const int StyleNumber = 3;
            public const int StyleString = 4;
            public const int StyleComment = 5;
            public const int StyleVariable = 6;

            const int STATE_UNKNOWN = 0;
            const int STATE_IDENTIFIER = 1;
            const int STATE_NUMBER = 2;
            const int STATE_QSTRING = 3;
            const int STATE_ASTRING = 4;
            const int STATE_SLASH = 5;
            const int STATE_LINECOMMENT = 6;
            const int STATE_COMMENT = 7;
            const int STATE_ENDCOMMENT = 8;
            const int STATE_VARIABLE = 9;

            private readonly HashSet<string> keywords;

            /// <summary>
            /// Styling restarts at the start of the line that contains startPos, with the state
            /// unknown, so no state carries over from earlier lines.
            /// </summary>
            public void Style(Scintilla scintilla, int startPos, int endPos)
            {
                int currentLine = scintilla.LineFromPosition(startPos);
                startPos = scintilla.Lines[currentLine].Position;

                int length = 0;
                int state = STATE_UNKNOWN;

                scintilla.StartStyling(startPos);
                while (startPos < endPos)
                {
                    char ch = (char)scintilla.GetCharAt(startPos);
                    length = length + 1;
                    // StyleChar may decrement startPos to push back the character that ended a
                    // token; the increment below then re-reads it in the unknown state.
                    StyleChar(scintilla, ref startPos, ref length, ref state, ch);
                    startPos++;
                }
                // final call to styleChar calling with \n
                StyleChar(scintilla, ref startPos, ref length, ref state, '\n');
            }

            /// <summary>
            /// length counts the characters not yet styled, including c. Closing branches that do
            /// not include c subtract 1 and decrement startPos, so c is read again.
            /// </summary>
            private void StyleChar(Scintilla scintilla, ref int startPos, ref int length, ref int state, char c)
            {
                switch (state)
                {
                    case STATE_UNKNOWN:
                        if (c == '\"')
                        {
                            state = STATE_QSTRING;
                        }
                        else if (c == '\'')
                        {
                            state = STATE_ASTRING;
                        }
                        else if (char.IsDigit(c))
                        {
                            state = STATE_NUMBER;
                        }
                        else if (c == '/')
                        {
                            state = STATE_SLASH;
                        }
                        else if (c == '&')
                        {
                            state = STATE_VARIABLE;
                        }
                        else if (char.IsLetter(c))
                        {
                            state = STATE_IDENTIFIER;
                        }
                        else
                        {
                            // Any other character, such as a space or an operator, is styled as
                            // default on its own, since length is 1 here.
                            scintilla.SetStyling(length, StyleDefault);
                            length = 0;
                        }
                        break;
                    case STATE_SLASH:
                        if (c == '/')
                        {
                            state = STATE_LINECOMMENT;
                        }
                        else if (c == '*')
                        {
                            state = STATE_COMMENT;
                        }
                        else
                        {
                            // A lone '/' followed by another character gets the default style, and
                            // the following character is re-read.
                            length -= 1;
                            scintilla.SetStyling(length, StyleDefault);
                            length = 0;
                            state = STATE_UNKNOWN;
                            startPos--;
                        }
                        break;
                    case STATE_LINECOMMENT:
                        if (c == '\n')
                        {
                            // A line comment ends at '\n', and that newline gets the comment style
                            // too.
                            scintilla.SetStyling(length, StyleComment);
                            length = 0;
                            state = STATE_UNKNOWN;
                        }
                        break;
                    case STATE_COMMENT:
                        if (c == '*')
                        {
                            state = STATE_ENDCOMMENT;
                        }
                        break;
                    case STATE_ENDCOMMENT:
                        if (c == '/')
                        {
                            scintilla.SetStyling(length, StyleComment);
                            length = 0;
                            state = STATE_UNKNOWN;
                        }
                        else
                        {
                            state = STATE_COMMENT;
                        }
                        break;
                    case STATE_QSTRING:
                        if (c == '\"')
                        {
                            // Strings run to the next matching quote, with no escape handling, and
                            // the quotes are included in the string style.
                            scintilla.SetStyling(length, StyleString);
                            length = 0;
                            state = STATE_UNKNOWN;
                        }
                        break;
                    case STATE_ASTRING:
                        if (c == '\'')
                        {
                            scintilla.SetStyling(length, StyleString);
                            length = 0;
                            state = STATE_UNKNOWN;
                        }
                        break;
                    case STATE_NUMBER:
                        // Only digits continue a number, so a '.' ends it and gets styled on its
                        // own.
                        if (!char.IsDigit(c))
                        {
                            length -= 1;
                            scintilla.SetStyling(length, StyleNumber);
                            length = 0;
                            state = STATE_UNKNOWN;
                            startPos--;
                        }
                        break;
                    case STATE_VARIABLE:
                        // A variable is '&' followed by letters or digits, and the '&' is styled
                        // with it.
                        if (!char.IsLetterOrDigit(c))
                        {
                            length -= 1;
                            scintilla.SetStyling(length, StyleVariable);
                            length = 0;
                            state = STATE_UNKNOWN;
                            startPos--;
                        }
                        break;
                    case STATE_IDENTIFIER:
                        if (!char.IsLetterOrDigit(c))
                        {
                            length -= 1;
                            int style = StyleIdentifier;
                            // startPos is still on the terminating character, so startPos - length
                            // is where the identifier starts. For "x1 ", the ' ' at index 2 with
                            // length 2 gives the range 0..2, "x1".
                            string id = scintilla.GetTextRange(startPos - length, length);
                            // HashSet's default comparer makes keyword matching case-sensitive.
                            if (keywords.Contains(id))
                            {
                                style = StyleKeyword;
                            }
                            scintilla.SetStyling(length, style);
                            length = 0;
                            state = STATE_UNKNOWN;
                            startPos--;
                        }
                        break;
                    default:
                        break;
                }
            }

            public DefaultLexer(IEnumerable<string> list)
            {
                // Copying the list into a set drops duplicates.
                keywords = new HashSet<string>(list);
            }
        }

    }
}
