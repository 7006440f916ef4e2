/*
 * Drives the design system step, where the user picks one of the configured themes and sees its
 * sample image and description. On activation, if Result has no theme, one is chosen from the
 * saved selected name or else the first configured theme, and it is shown through ChangeToTheme.
 * Theme numbers passed between the page script and the handlers are 1-based, so every lookup
 * subtracts one. ThemesPageHtml.Themes and DesignSystemCfg.Instance.Themes are indexed with the
 * same position.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using LanviRa.ResourcesService;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class ThemesPage : LanviRa.Utils.UI.HtmlWizard.Page
    {
        public override string Description => "Design System";

        public override string Html
        {
            get
            {
                // The page HTML is generated once from the template and cached in m_html for later
                // reads.
                if (m_html == null)
                    m_html = new ThemesPageHtml(this).TransformText();

                return m_html;
            }
        }
    

        public ThemesPage(Result dscResult) : base(dscResult, new JavascriptMethods())
        {
        }

        public override void OnActivate()
        {
            if (Result.DscTheme == null)
            {
                if (DesignSystemCfgSettings.Instance.SelectedThemeName != null)
                    Result.DscTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);

                // Covers a saved name that gave no theme, as well as no saved name at all.
                if (Result.DscTheme == null)
                    Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
            }

            ((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name) + 1);

            base.OnActivate();
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "dscTheme";

            private Result DscResult => Page.Result;

            public WebPage Parent { set { Page = (ThemesPage)value; } }

            /// <summary>
            /// Called by JS when the user clicks a theme
            /// </summary>
            public void ClickTheme(int themeNo)
            {
                if (themeNo < 1 && themeNo > ThemesPageHtml.Themes.Count)
                    return;

                // Clicking the current theme again does nothing, which avoids a redundant image
                // swap and Result update.
                if (themeNo == SelectedThemeNo)
                    return;

                ChangeToTheme(themeNo);

            }

            /// <summary>
            /// Example: if GetThemeIndex returns 2 on activation, themeNo is 3, and both lists are
            /// read at index 2.
            /// </summary>
            public void ChangeToTheme(int themeNo)
            {
                SelectedThemeNo = themeNo;

                // The image swap runs only when a content frame exists; the description text and
                // Result are updated either way.
                if (Page.ContentFrame != null)
                    Page.ContentFrame.ExecuteJavaScriptAsync($"document.getElementById('selectedTheme').src = '{FileUtils.FileToUrl(ThemesPageHtml.Themes[SelectedThemeNo - 1].SampleImageFile)}';", "about:blank", 1);

                Page.SetText("themeDescription", ThemesPageHtml.Themes[SelectedThemeNo - 1].Description);

                // Result.DscTheme comes from DesignSystemCfg.Instance.Themes, while the image and
                // description come from ThemesPageHtml.Themes at the same position.
                DscResult.DscTheme = DesignSystemCfg.Instance.Themes[SelectedThemeNo - 1];
                
            }




        }


    }
}
