/*
 * Design-system theme picker: Html is produced once from the ThemesPageHtml template and cached.
 * On activation, a missing Result.DscTheme is taken from the saved theme name, or else the first
 * configured theme. That theme's 0-based index plus one is passed to ChangeToTheme, which uses
 * 1-based numbers throughout. ChangeToTheme records the number, swaps the sample image through
 * JavaScript, sets the description text and stores the matching theme in Result.
 */
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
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

        public override string Html
        {
            get
            {
                // Generated on first access only; later reads return the cached string.
                if (m_html == null)
                {
                    m_html = new ThemesPageHtml(this).TransformText();
                }
                return m_html;
            }
        }

        public ThemesPage(State dscResult) : base(dscResult, new JavascriptMethods())
        {
        }

        public override void OnActivate()
        {
            // Index 0 becomes themeNo 1, which ChangeToTheme maps back to Themes[0].
            if (Result.DscTheme == null)
            {
                if (DesignSystemCfgSettings.Instance.SelectedThemeName != null)
                {
                    Result.DscTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);
                }
                // Also catches a saved name that GetTheme could not resolve.
                if (Result.DscTheme == null)
                {
                    Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
                }
            }
            ((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name) + 1);

            base.OnActivate();
        }
        
        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "dscTheme";
            public WebPage Parent { set {Page = (ThemesPage)value;} }

            private State DscResult => Page.Result;

            public void ClickTheme(int themeNo)
            {
                // Valid numbers run from 1 to Count; with four themes, 0 or 5 is ignored.
                if (themeNo < 1 || themeNo > ThemesPageHtml.Themes.Count)
                {
                    return;
                }

                if (themeNo == SelectedThemeNo)
                {
                    return;
                }

                ChangeToTheme(themeNo);
            }

            public void ChangeToTheme(int themeNo)
            {
                SelectedThemeNo = themeNo;

                var frm = Page.ContentFrame;
                // Without a loaded content frame, the image update is skipped, but the description
                // and Result.DscTheme are still set.
                if (frm != null)
                {
                    frm.ExecuteJavaScriptAsync("document.getElementById('selectedTheme').src = '" + FileUtils.FileToUrl(ThemesPageHtml.Themes[SelectedThemeNo - 1].SampleImageFile) + "';", "about:blank", 1);
                }
                Page.SetText("themeDescription", ThemesPageHtml.Themes[SelectedThemeNo - 1].Description);
                // The image and description come from ThemesPageHtml.Themes, but the stored theme
                // comes from DesignSystemCfg.Instance.Themes at the same index, so both lists must
                // share their order.
                DscResult.DscTheme = DesignSystemCfg.Instance.Themes[SelectedThemeNo - 1];
            }
        }
    }
}
