// Stand-in for the host IDE SDK: raised when a highlighting style of the text editor changes.
using System;

namespace Artech.Architecture.UI.Framework.Language
{
    public class HighlightingStyleEventArgs : EventArgs
    {
        public HighlightingStyleEventArgs(IHighlightingStyle highlightingStyle)
        {
            HighlightingStyle = highlightingStyle;
        }

        public IHighlightingStyle HighlightingStyle { get; }
    }
}
