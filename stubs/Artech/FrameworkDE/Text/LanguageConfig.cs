// Stand-in for the host IDE SDK: the text editor settings held in memory; setting a style raises HighlightingStyleUpdated.
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.UI.Framework.Language;

namespace Artech.FrameworkDE.Text
{
    public class LanguageConfig : ILanguageConfig
    {
        readonly List<IHighlightingStyle> m_styles = new List<IHighlightingStyle>();

        public Font Font { get; set; } = new Font("Courier New", 10);
        public bool ShowLineNumbers { get; set; } = true;
        public int LineNumbersMarginWidth { get; set; } = 40;
        public bool ShowIndicatorMargin { get; set; } = true;

        public event EventHandler<HighlightingStyleEventArgs> HighlightingStyleUpdated;

        public IEnumerable<IHighlightingStyle> GetHighlightingStyles()
        {
            return m_styles;
        }

        /// <summary>
        /// Replaces the style with the same key (or adds it) and tells the subscribers.
        /// </summary>
        public void SetHighlightingStyle(IHighlightingStyle style)
        {
            m_styles.RemoveAll(s => s.Key == style.Key);
            m_styles.Add(style);
            HighlightingStyleUpdated?.Invoke(this, new HighlightingStyleEventArgs(style));
        }
    }
}
