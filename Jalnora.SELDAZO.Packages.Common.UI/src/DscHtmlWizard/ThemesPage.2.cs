/*
 * Wizard page for choosing a design system theme, and the source of the shared Result state that
 * later pages read. When it is activated, it copies feature flags and default colors from the
 * settings into Result and picks a theme. It then waits for the browser to finish loading and
 * tells the page script which theme is selected. The nested JavascriptMethods class is exposed to
 * the page under the "dscTheme" namespace. Its theme numbers are 1-based and are turned into
 * 0-based indexes into Themes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class ThemesPage : Page
    {
        public override string Description
        {
            get { return "Design System"; }
        }
        public override String SelectedIconName
        {
            get { return "DesignSystem_Selected.svg"; }
        }
        public override String UnselectedIconName
        {
            get { return "DesignSystem_Normal.svg"; }
        }

        public override string Html
        {
            get
            {
                // Built once and cached; ShowDeprecatedStyles clears it so the next read builds
                // the page again.
                if (m_html == null)
                {
                    m_html = HtmlPage.PageText;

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
                    // A theme is kept if it is the theme already in Result, the saved selected
                    // theme, or deprecated styles are shown, or it is not marked
                    // ShowWhenSelectedOnly. The list stays cached until ShowDeprecatedStyles is
                    // set.
                    m_themes = DesignSystemCfg.Instance.Themes.Where(el =>
                            el.Name == Result.DscTheme?.Name || el.Name == DesignSystemCfgSettings.Instance.SelectedThemeName
                            || ShowDeprecatedStyles || !el.ShowWhenSelectedOnly)
                        .ToList();
                }
                return m_themes;
            }
        }
        
        private int GetThemeIndex(string themeName)
        {
            // Names are matched without regard to case, and FindIndex returns -1 when no theme
            // matches.
            return Themes.FindIndex(x => String.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        internal bool ShowDeprecatedStyles
        {
            get => showDeprecatedStyles;
            set
            {
                // Both caches are cleared before the flag changes, so the next Html and Themes
                // reads use the new filter.
                m_html = null;
                m_themes = null;
                showDeprecatedStyles = value;
                Container.SetCurrentPage(1);
            }
        }

        public ThemesPage(State dscResult) : base(dscResult, new JavascriptMethods())
        {
            HtmlPage = new ThemesPageHtml(this);
        }

        public override void OnActivate()
        {
            base.OnActivate();

            // These flags are copied again on every activation, so changes to the settings apply
            // each time the page is shown.
            Result.EnableBaseColorSelection = DesignSystemCfgSettings.Instance.EnableBaseColorSelection.Value;
            Result.EnableDarkModeSelection = DesignSystemCfgSettings.Instance.EnableDarkModeSelection.Value;
            Result.EnableLanguageSelection = DesignSystemCfgSettings.Instance.EnableLanguageSelection.Value;

            Result.DefaultBaseColor = DesignSystemCfgSettings.Instance.DefaultBaseColor;
            // The selected color and variant are reset to the defaults on each activation, not
            // kept from an earlier visit.
            Result.SelectedBaseColor = DesignSystemCfgSettings.Instance.DefaultBaseColor;
            Result.DefaultColorVariant = DesignSystemCfgSettings.Instance.DefaultColorVariant;
            Result.SelectedColorVariant = DesignSystemCfgSettings.Instance.DefaultColorVariant;

            // The theme is chosen in this order: keep the one in Result, else look up the saved
            // theme name, else take the first filtered theme. Themes[0] throws if the filtered
            // list is empty.
            if (Result.DscTheme == null)
            {
                if (DesignSystemCfgSettings.Instance.SelectedThemeName != null)
                {
                    Result.DscTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);
                }

                if (Result.DscTheme == null)
                {
                    Result.DscTheme = Themes[0];
                }
            }

            // Blocks this thread in 100 ms steps until the browser stops loading, so the script
            // call below reaches a loaded page; the 0-based index is then passed as a 1-based
            // theme number.
            while (ContentFrame.Browser.IsLoading)
            {
                System.Threading.Thread.Sleep(100);
            }
            ((JavascriptMethods) JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name) + 1);
        }

        partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "dscTheme";

            public WebPage Parent
            {
                get => Page;
                // The cast throws if the parent is not a ThemesPage.
                set => Page = (ThemesPage) value;
            }

            State DscResult => Page.Result;

            public void ClickTheme(int themeNo)
            {
                // Only numbers from 1 to Themes.Count are accepted, and clicking the current theme
                // does nothing; with 3 themes, 0 and 4 are ignored.
                if (themeNo < 1) return;
                if (themeNo > Page.Themes.Count) return;
                if (themeNo == SelectedThemeNo) return;

                ChangeToTheme(themeNo);
            }

            public void ChangeToTheme(int themeNo)
            {
                // No range check is done here, so callers must pass a valid 1-based number. For
                // example, 2 sends setDesignSystemPreviews(1, [...sample URLs of Themes[1]]).
                SelectedThemeNo = themeNo;
                var frame = Page.ContentFrame;
                if (frame != null)
                {
                    frame.ExecuteJavaScriptAsync(
                        $"setDesignSystemPreviews({SelectedThemeNo - 1}, [{string.Join(",", Page.Themes[SelectedThemeNo - 1].SampleImageFiles.Select(f => $"'{LanviRa.Utils.FileUtils.FileToUrl(f)}'"))}])",
                        "about:blank");
                }
                // Result is updated even when there is no frame to run the script in.
                DscResult.DscTheme = Page.Themes[SelectedThemeNo - 1];
            }

            /// <summary>
            /// Called from page script; the setter rebuilds the theme list and returns the
            /// container to page 1.
            /// </summary>
            public void setShowDeprecatedStyles(bool value) => Page.ShowDeprecatedStyles = value;
        }
    }
}
