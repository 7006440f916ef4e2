/*
 * Drives the wizard page for picking a design-system theme. It builds its HTML once from
 * ThemesPageHtml and keeps a filtered, cached theme list. Browser calls arrive through
 * JavascriptMethods under the "dscTheme" namespace and write the choice into Result.DscTheme.
 * OnActivate copies the wizard settings into Result, picks a starting theme, waits for the browser
 * to finish loading and then selects that theme. The script side numbers themes from 1, while the
 * list is indexed from 0.
 */
using CefSharp;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using System.Threading;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class ThemesPage : Page
    {
        public override string Description => "Design System";
        public override string SelectedIconName => "DesignSystem_Selected.svg";
        public override string UnselectedIconName => "DesignSystem_Normal.svg";

        /// <summary>
        /// Page text is built once and kept in m_html. ShowDeprecatedStyles clears it so the next
        /// read rebuilds it with the new filter.
        /// </summary>
        public override string Html { get
            {
                if (m_html == null)
                    m_html = ((ThemesPageHtml)HtmlPage).PageText;
                return m_html;
            } }

        public List<DscTheme> Themes 
        {
            get
            {
                if (m_themes == null)
                    m_themes = DesignSystemCfg.Instance.Themes.Where(x => x.Name == Result.DscTheme?.Name || x.Name == ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName || !x.ShowWhenSelectedOnly || ShowDeprecatedStyles).ToList();
                return m_themes;
            }
        }

        int GetThemeIndex(string themeName)
        {
            // The name match ignores case under the invariant culture. It returns -1 when no theme
            // matches.
            return Themes.FindIndex(x => String.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        internal bool ShowDeprecatedStyles 
        {
            get { return this.showDeprecatedStyles; }
            set
            {
                // Both caches are cleared before the page reset below, so the reload rebuilds Html
                // and Themes from the new flag value.
                this.m_html = null;
                this.m_themes = null; //Invalidate cache
                this.showDeprecatedStyles = value;
                ((LanviRa.Utils.UI.HtmlWizard.Container)this.Container).SetCurrentPage(1);
            }
        }



        partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "dscTheme";
            public WebPage Parent { get => (WebPage)Page; set => Page = (ThemesPage)value; }
            LanviRa.KBUtilities.DesignSystemConfiguration.State DscResult => ((ThemesPage)Page).Result;

            public void ClickTheme(int themeNo)
            {
                if (themeNo < 1)
                    return; //Nothing to be done, it is deselecting the design-system

                // Numbers above the list count are ignored, so the Themes[themeNo - 1] lookup in
                // ChangeToTheme stays in range for clicks.
                if (themeNo > ((ThemesPage)Page).Themes.Count)
                {
                    return;
                }

                if (themeNo == this.SelectedThemeNo)
                    return; //Nothing to be done, theme was already selected.
                
                this.ChangeToTheme(themeNo);
            }

            /// <summary>
            /// Has no range check of its own, so callers must pass a number from 1 to Themes.Count.
            /// </summary>
            public void ChangeToTheme(int themeNo)
            {
                this.SelectedThemeNo = themeNo;
                var frame = ((WebPage)Page).ContentFrame;
                if (frame != null)
                {
                    // Sends the 0-based index and a quoted URL array. For example, theme 3 with
                    // two sample files becomes setDesignSystemPreviews(2, ['url1','url2']).
                    frame.ExecuteJavaScriptAsync(
                        string.Format("setDesignSystemPreviews({0}, [{1}])", (this.SelectedThemeNo - 1), 
                        string.Join(",", ((ThemesPage)this.Page).Themes[this.SelectedThemeNo - 1].SampleImageFiles.Select(f => "'" + FileUtils.FileToUrl(f) + "'")))
                        , "about:blank", 1);
                }
                // The result is updated even when no frame exists, so the choice is kept without a
                // browser.
                DscResult.DscTheme = ((ThemesPage)Page).Themes[this.SelectedThemeNo - 1];
            }

            public void setShowDeprecatedStyles(bool value)
            {
                ((ThemesPage)this.Page).ShowDeprecatedStyles = value;
            }
        }

        /// <summary>
        /// HtmlPage is set here because the Html getter casts it to ThemesPageHtml on first read.
        /// </summary>
        public ThemesPage(LanviRa.KBUtilities.DesignSystemConfiguration.State dscResult) : base(dscResult, new JavascriptMethods())
        {
            HtmlPage = new ThemesPageHtml(this);
        }


        public override void OnActivate()
        {
            base.OnActivate();
            this.Result.EnableBaseColorSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableBaseColorSelection.Value;
            this.Result.EnableDarkModeSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableDarkModeSelection.Value;
            this.Result.EnableLanguageSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableLanguageSelection.Value;
            this.Result.DefaultBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
            // On every activation the selected base colour and colour variant are reset to the
            // configured defaults.
            this.Result.SelectedBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
            this.Result.DefaultColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;
            this.Result.SelectedColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;
            // A starting theme is chosen only when none is set yet. The order is the configured
            // theme name first, then the first listed theme.
            if (Result.DscTheme == null)
            {
                if (((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName != null)
                    Result.DscTheme = DesignSystemCfg.GetTheme(((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName);
                if (Result.DscTheme == null)
                    Result.DscTheme = Themes[0];
            }
            // Polls every 100 ms on the calling thread until the browser finishes loading, so the
            // preview script below runs against the loaded page.
            while (((WebPage)this).ContentFrame.Browser.IsLoading)
            {
                Thread.Sleep(100);
            }
            ((JavascriptMethods)((WebPage)this).JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name)+1);
        }
    }
}
