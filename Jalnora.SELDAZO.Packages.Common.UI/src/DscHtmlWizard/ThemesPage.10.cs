/*
 * Design System wizard page for choosing a theme. Activation makes sure Result holds a theme,
 * trying the saved selection and then the first configured theme, and displays it. The dscTheme
 * callbacks swap the sample image and description and store the chosen theme. Theme numbers are
 * 1-based, so number n uses index n-1 in both ThemesPageHtml.Themes and the configured themes.
 */
using System;
using System.Linq;
using LanviRa.Utils;
using Jalnora.SELDAZO.Packages.Common.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : Page
	{
		public override string Description => "Design System";

		public override string Html
		{
			get
			{
				// The markup is generated once per page instance and cached in m_html.
				if (m_html==null)
					m_html = new ThemesPageHtml(this).TransformText();
				return m_html;
			}
		}
		
		public ThemesPage(State dscResult) : base(dscResult,new JavascriptMethods())
		{
		}

		public override void OnActivate()
		{
			// A theme already in Result is kept. GetThemeIndex is converted to a 1-based number
			// before ChangeToTheme.
			if (Result.DscTheme==null)
			{
				if (LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance.SelectedThemeName!=null)
					Result.DscTheme = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.GetTheme(LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance.SelectedThemeName);
				if (Result.DscTheme==null)
					Result.DscTheme = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Instance.Themes[0];
			}
			((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name)+1);
			
			base.OnActivate();
		}

		private partial class JavascriptMethods : LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
		{
			public string JsNamespace => "dscTheme";

			public LanviRa.Utils.UI.Controls.WebPage Parent { get => Page; set => Page=(ThemesPage) value; }

			private State DscResult => Page.Result;
			
			public void ClickTheme(int themeNo)
            {
				// Out-of-range numbers and a click on the already selected theme are ignored; with
				// 4 themes, 0 and 5 return early.
				if (themeNo<1)
					return;
				if (themeNo>ThemesPageHtml.Themes.Count)
					return;
				if (themeNo==SelectedThemeNo)
					return;
				ChangeToTheme(themeNo);
			}

			public void ChangeToTheme(int themeNo)
			{
				SelectedThemeNo = themeNo;
				// If ContentFrame is null, the image is not swapped, but the description and
				// Result are still updated.
				Page.ContentFrame?.ExecuteJavaScriptAsync("document.getElementById('selectedTheme').src = '" + FileUtils.FileToUrl(ThemesPageHtml.Themes[SelectedThemeNo-1].SampleImageFile) + "';","about:blank",1);
				Page.SetText("themeDescription",ThemesPageHtml.Themes[SelectedThemeNo-1].Description);
				// For themeNo 3, index 2 is read from both theme lists, so their order must match.
				DscResult.DscTheme = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Instance.Themes[SelectedThemeNo-1];
			}
		}
	}
}
