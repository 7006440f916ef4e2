/*
 * Drives the design-system theme step of an HTML wizard. It builds a filtered, cached list of
 * themes and picks an initial theme when the page activates. It then pushes that choice into the
 * embedded browser through a script bridge. Script calls come back through ClickTheme and
 * setShowDeprecatedStyles. Themes are numbered from 1 on the script side and indexed from 0 in the
 * list, so every crossing adds or subtracts one.
 */
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class ThemesPage : Page
    {
        public override string Description => "Design System";

        public override string SelectedIconName => "DesignSystem_Selected.svg";

        public override string UnselectedIconName => "DesignSystem_Normal.svg";

        /// <summary>
        /// The markup is read once from the ThemesPageHtml built in the constructor and cached
        /// until ShowDeprecatedStyles changes.
        /// </summary>
        public override string Html
        {
            get
            {
                if (m_html == null)
                {
                    m_html = ((ThemesPageHtml)HtmlPage).PageText;
                }

                return m_html;
            }
        }

        public List<DscTheme> Themes
        {
            get
            {
                if (m_themes == null)
                {
                    // A theme is kept if it is the result's current theme or the theme named in
                    // the settings, if it is not marked ShowWhenSelectedOnly, or if deprecated
                    // styles are shown. For example, with normal theme A and
                    // show-when-selected-only theme B that is not selected, the list is [A] while
                    // the flag is false and [A, B] when it is true.
                    m_themes = DesignSystemCfg.Instance.Themes.Where(x =>
                    {
                        if (x.Name == Result.DscTheme?.Name)
                        {
                            return true;
                        }

                        if (x.Name == ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName)
                        {
                            return true;
                        }

                        if (!x.ShowWhenSelectedOnly)
                        {
                            return true;
                        }

                        return ShowDeprecatedStyles;
                    }).ToList();
                }

                return m_themes;
            }
        }

        private int GetThemeIndex(string themeName) => Themes.FindIndex(x => string.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
        internal bool ShowDeprecatedStyles
        {
            get => showDeprecatedStyles;
            // Both caches are cleared before the flag is stored, so the next read of Html and
            // Themes is rebuilt with the new value.
            set
            {
                m_html = null;
                m_themes = null;
                showDeprecatedStyles = value;

                ((Page)this).Container.SetCurrentPage(1);
            }
        }

        public ThemesPage(LanviRa.KBUtilities.DesignSystemConfiguration.State dscResult) : base(dscResult, new JavascriptMethods())
        {
            HtmlPage = new ThemesPageHtml(this);
        }

        /// <summary>
        /// Each activation copies the wizard settings into the result, resetting the selected base
        /// color and variant to their defaults. A theme already on the result is kept. Otherwise
        /// the theme named in the settings is looked up, and the first listed theme is used as a
        /// fallback. The method then polls every 100 ms until the browser has finished loading, so
        /// the script is not sent to a page that is still loading, and passes the theme's 1-based
        /// number.
        /// </summary>
        public override void OnActivate()
        {
            base.OnActivate();

            Result.EnableBaseColorSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableBaseColorSelection.Value;
            Result.EnableDarkModeSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableDarkModeSelection.Value;
            Result.EnableLanguageSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableLanguageSelection.Value;
            Result.DefaultBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
            Result.SelectedBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
            Result.DefaultColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;
            Result.SelectedColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;

            if (Result.DscTheme == null)
            {
                if (((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName != null)
                {
                    Result.DscTheme = DesignSystemCfg.GetTheme(((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName);
                }

                if (Result.DscTheme == null)
                {
                    Result.DscTheme = Themes[0];
                }
            }

            while (ContentFrame.Browser.IsLoading) System.Threading.Thread.Sleep(100);

            ((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name) + 1);
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace 
            {
                get
                {
                    return "dscTheme";
                }
            }
            /// <summary>
            /// The setter casts, so assigning any WebPage that is not a ThemesPage throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent 
            { 
                get
                {
                    return Page;
                }
                set
                {
                    Page = (ThemesPage)value;
                }
            }

            private LanviRa.KBUtilities.DesignSystemConfiguration.State DscResult => ((Page)Page).Result;

            /// <summary>
            /// Numbers outside 1..Themes.Count and clicks on the already selected theme are
            /// ignored, so the preview script is not re-run needlessly.
            /// </summary>
            public void ClickTheme(int themeNo)
            {
                if (themeNo < 1 || themeNo > ((ThemesPage)Page).Themes.Count)
                {
                    return;
                }

                if (themeNo == SelectedThemeNo)
                {
                    return;
                }

                ChangeToTheme(themeNo);
            }

            /// <summary>
            /// For themeNo 2, this sends setDesignSystemPreviews(1, [...]) with the second theme's
            /// sample images as quoted file URLs. The result's theme is updated even when no frame
            /// exists.
            /// </summary>
            public void ChangeToTheme(int themeNo)
            {
                SelectedThemeNo = themeNo;

                IFrame frame = Page.ContentFrame;
                if (frame != null)
                {
                    string script = string.Format("setDesignSystemPreviews({0}, [{1}])", SelectedThemeNo - 1, string.Join(",", ((ThemesPage)Page).Themes[SelectedThemeNo - 1].SampleImageFiles.Select(f => "'" + FileUtils.FileToUrl(f) + "'")));
                    frame.ExecuteJavaScriptAsync(script, "about:blank", 1);
                }

                DscResult.DscTheme = ((ThemesPage)Page).Themes[SelectedThemeNo - 1];
            }

            public void setShowDeprecatedStyles(bool value) => ((ThemesPage)Page).ShowDeprecatedStyles = value;
        }
    }
}
