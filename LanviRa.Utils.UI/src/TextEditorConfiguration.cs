/*
 * Exposes editor settings loaded from TextEditorConfigManager as static properties: the font, the
 * line-number and indicator-margin flags, and seven Style holders for token colours.
 * LanguageConfig loads the general configuration on first access and copies each highlighting
 * style whose key it recognises into the matching holder. It also subscribes so that later updates
 * replace that holder's style. Each Style reads its colours from its current IHighlightingStyle,
 * which is a style named "default" until one is assigned.
 */
using System.Drawing;
using Artech.Architecture.UI.Framework.Language;
using Artech.FrameworkDE.Text;

namespace LanviRa.Utils.UI
{
    public class TextEditorConfiguration
    {
        /// <summary>
        /// Static cache of the loaded configuration, shared by every caller and loaded once.
        /// </summary>
        static ILanguageConfig m_LanguageConfig;
        public static ILanguageConfig LanguageConfig
        {
            get
            {
                if (m_LanguageConfig == null)
                {
                    m_LanguageConfig = TextEditorConfigManager.LoadGeneralConfiguration();
                    // The holders are filled before the getter returns, so the first read of
                    // LanguageConfig also sets up every matching colour.
                    foreach (var style in m_LanguageConfig.GetHighlightingStyles())
                    {
                        UpdateStyle(style);
                    }
                    m_LanguageConfig.HighlightingStyleUpdated += M_LanguageConfig_HighlightingStyleUpdated;
                }

                return m_LanguageConfig;
            }
        }

        /// <summary>
        /// The finalizer belongs to instances but detaches the shared static subscription, and it
        /// runs only if an instance was created and collected.
        /// </summary>
        ~TextEditorConfiguration()
        {
            if (m_LanguageConfig != null)
            {
                m_LanguageConfig.HighlightingStyleUpdated -= M_LanguageConfig_HighlightingStyleUpdated;
            }
        }

        private static void M_LanguageConfig_HighlightingStyleUpdated(object sender, HighlightingStyleEventArgs e)
        {
            UpdateStyle(e.HighlightingStyle);
        }

        private static void UpdateStyle(IHighlightingStyle item)
        {
            // Keys not listed here are ignored and leave the holders unchanged. The holder keeps a
            // reference to the item, so its colours are read from the item at each access.
            if (item.Key == "KeyWordStyle")
            {
                KeywordTextStyle.HighlightingStyle = item;
            }
            else if (item.Key == "OperatorStyle")
            {
                OperatorTextStyle.HighlightingStyle = item;
            }
            else if (item.Key == "DefWordStyle")
            {
                DefaultTextStyle.HighlightingStyle = item;
            }
            else if (item.Key == "CommentDefaultStyle")
            {
                CommentTextStyle.HighlightingStyle = item;
            }
            else if (item.Key == "NumberStyle")
            {
                NumericConstantStyle.HighlightingStyle = item;
            }
            else if (item.Key == "StringDefaultStyle")
            {
                StringConstantStyle.HighlightingStyle = item;
            }
            else if (item.Key == "VariableStyle")
            {
                VariableTextStyle.HighlightingStyle = item;
            }
        }

        public static Font Font
        {
            get
            {
                // Reading LanguageConfig here may trigger the first load.
                if (LanguageConfig != null)
                {
                    return LanguageConfig.Font;
                }

                // The fallback is 10-point Courier New, and a new Font is created on each call.
                return new Font("Courier New", 10);
            }
        }

        public static bool ShowLineNumbers
        {
            get
            {
                return LanguageConfig.ShowLineNumbers;
            }
        }

        public static int LineNumbersWidth
        {
            get
            {
                return LanguageConfig.LineNumbersMarginWidth;
            }
        }

        public static bool ShowIndicatorMargin
        {
            get
            {
                return LanguageConfig.ShowIndicatorMargin;
            }
        }

        /// <summary>
        /// The holders exist from type initialisation and are not replaced in this class; only
        /// their HighlightingStyle changes.
        /// </summary>
        public static Style DefaultTextStyle { get; private set; } = new Style();

        public static Style KeywordTextStyle { get; private set; } = new Style();

        public static Style CommentTextStyle { get; private set; } = new Style();

        public static Style OperatorTextStyle { get; private set; } = new Style();

        public static Style StringConstantStyle { get; private set; } = new Style();

        public static Style NumericConstantStyle { get; private set; } = new Style();

        public static Style VariableTextStyle { get; private set; } = new Style();

        public class Style
        {
            /// <summary>
            /// Until UpdateStyle assigns a configured style, colours come from this placeholder
            /// named "default".
            /// </summary>
            public IHighlightingStyle HighlightingStyle { get; set; } = new HighlightingStyle("default");

            public Color ForeColor
            {
                get
                {
                    return HighlightingStyle.ForeColor;
                }
            }

            public Color BackColor
            {
                get
                {
                    return HighlightingStyle.BackColor;
                }
            }
        }

    }
}
