/*
 * Runs the wizard's "Design System" page, where the user picks a theme by its 1-based number. On
 * activation it picks the starting theme: Result's, otherwise the one named in settings, otherwise
 * the first configured. It then shows that theme through ChangeToTheme. Clicks pass through
 * ClickTheme, which updates the sample image, the description text and Result.DscTheme.
 */
using System;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Page = LanviRa.Utils.UI.HtmlWizard.Page;


namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : Page
	{
		public override string Description { get => "Design System"; }

		public override string Html
		{
			get
			{
				// The HTML is generated once and cached for later calls.
				if (m_html == null)
					m_html = new ThemesPageHtml(this).TransformText();

				return m_html;
			}
		}

		public ThemesPage(State dscResult) : base(dscResult, new JavascriptMethods())
		{ }

		public override void OnActivate()
		{
			if (Result.DscTheme == null)
			{
				if (DesignSystemCfgSettings.Instance.SelectedThemeName != null)
					Result.DscTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);

				// A settings name that resolves to no theme also falls back to the first one.
				if (Result.DscTheme == null)
					Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
			}

			((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name) + 1);
			base.OnActivate();
		}

		partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get => "dscTheme"; }

			public WebPage Parent { get => (WebPage)this.Page; set => this.Page = (ThemesPage)value; }

			State DscResult { get => this.Page.Result; }

			public void ClickTheme(int themeNo)
			{
				// Numbers are 1-based, so with three themes only 1 to 3 are accepted, and clicking
				// the current theme again does nothing.
				if ((themeNo >= 1) && (themeNo <= ThemesPageHtml.Themes.Count) && (themeNo != this.SelectedThemeNo))
					this.ChangeToTheme(themeNo);
			}

			public void ChangeToTheme(int themeNo)
			{
				this.SelectedThemeNo = themeNo;

				// Without a content frame the image is left alone, though the description and
				// Result are still updated.
				if (this.Page.ContentFrame != null)
					this.Page.ContentFrame.ExecuteJavaScriptAsync("document.getElementById('selectedTheme').src = '" + FileUtils.FileToUrl(ThemesPageHtml.Themes[this.SelectedThemeNo - 1].SampleImageFile) + "';", "about:blank", 1);

				this.Page.SetText("themeDescription", ThemesPageHtml.Themes[this.SelectedThemeNo - 1].Description);
				// Index themeNo - 1 is used both for ThemesPageHtml.Themes above and for
				// DesignSystemCfg.Instance.Themes here.
				DscResult.DscTheme = DesignSystemCfg.Instance.Themes[this.SelectedThemeNo - 1];
			}
		}
	}
}
