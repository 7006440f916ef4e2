// Stand-in for the host IDE SDK: the text editor settings of a language (font, margins and highlighting styles).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Artech.Architecture.UI.Framework.Language
{
    public interface ILanguageConfig
    {
        Font Font { get; }
        bool ShowLineNumbers { get; }
        int LineNumbersMarginWidth { get; }
        bool ShowIndicatorMargin { get; }

        IEnumerable<IHighlightingStyle> GetHighlightingStyles();

        event EventHandler<HighlightingStyleEventArgs> HighlightingStyleUpdated;
    }
}
