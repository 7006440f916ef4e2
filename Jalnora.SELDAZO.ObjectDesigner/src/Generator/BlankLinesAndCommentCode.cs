/*
 * Holds a block of source lines as a code fragment and caps each run of whitespace-only lines at
 * three before passing the lines to the base class. It also hands out one shared, cached instance
 * that is built from line breaks alone.
 */
using System;
using Artech.Common.Properties;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    internal class BlankLinesAndCommentCode : CodeFragment
    {
        private static CodeFragment _twoLines;
        
        /// <summary>
        /// Counts consecutive blank lines and keeps only the first three of each run, while any
        /// non-blank line resets the count. For example, text, five blanks, text becomes text,
        /// three blanks, text. Kept lines are the original, untrimmed lines.
        /// </summary>
        private static string[] FilterBlankLines(object lines)
        {
            List<string> codeLines = new List<string>();
            int blankLinesCount = 0;
            
            foreach (string line in (string[])lines)
            {
                string trimmedLine = line.Trim();
                if (trimmedLine == string.Empty)
                {
                    blankLinesCount++;
                    if (blankLinesCount <= 3)
                    {
                        codeLines.Add(line);
                    }
                }
                else
                {
                    codeLines.Add(line);
                    blankLinesCount = 0;
                }
            }

            return codeLines.ToArray();
        }
        
        internal BlankLinesAndCommentCode(string lines):
            this(lines.SplitLines())
        {
        }  
        
        internal BlankLinesAndCommentCode(string[] lines) :
            base(FilterBlankLines(lines))
        {
            
        }

        public static BlankLinesAndCommentCode GetThreeBlankLines()
        {
            // The instance is built on the first call and reused after that, so every caller gets
            // the same object.
            if (_twoLines == null)
            {
                _twoLines = new BlankLinesAndCommentCode("\r\n\r\n\r\n");
            }
            return (BlankLinesAndCommentCode)_twoLines;
        }
        public override string ToString()
        {
            return string.Join(Environment.NewLine, _code);
        }
    }
}
