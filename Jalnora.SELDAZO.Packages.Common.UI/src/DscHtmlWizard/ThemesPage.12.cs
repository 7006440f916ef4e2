/*
 * Implements the "Design System" step of the wizard, where the user picks a theme from a numbered
 * list. Theme numbers start at 1 on the page and map to index themeNo - 1 in both
 * ThemesPageHtml.Themes and DesignSystemCfg.Instance.Themes, so the two lists are read in step.
 * OnActivate fills in a default theme when the Result has none and then highlights it through
 * ChangeToTheme. Clicks from the page arrive at ClickTheme under the "dscTheme" namespace.
 */
using System;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;

using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using LanviRa.Utils.ContextualHelp;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Objects;

using CefSharp;
using LanviRa.Utils.Repositories;
using GarmeLin.K2B.Common.Objects;
using Artech.Genexus.Common.Objects;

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
				// The markup is generated once per page instance and cached in m_html, so later
				// reads return the same string.
				if (m_html == null)
				{
					m_html = new ThemesPageHtml(this).TransformText();
				}
				return m_html;
			}
		}
		public ThemesPage(Result dscResult) : base(dscResult, new JavascriptMethods())
		{
		}
		public override void OnActivate()
		{
			// Set the selected theme from the workarea settings
			if (this.Result.DscTheme == null)
			{
				// Default order: the theme named in the saved settings, then the first configured
				// theme if no name is saved or GetTheme returns null; Themes[0] needs at least one
				// configured theme.
				if (DesignSystemCfgSettings.Instance.SelectedThemeName != null)
					this.Result.DscTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.SelectedThemeName);

				if (this.Result.DscTheme == null)
					this.Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
			}

			// Highlight the selected theme
			ThemesPage.JavascriptMethods JsClass = (ThemesPage.JavascriptMethods)(this.JavascriptMethodsClass);

			// Converts the zero-based config index to the page's one-based number; for example,
			// index 2 becomes theme 3. This call goes straight to ChangeToTheme and skips
			// ClickTheme's checks.
			JsClass.ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name) + 1);

			base.OnActivate();
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace { get { return "dscTheme"; } }
			public WebPage Parent { set { this.Page = (ThemesPage)value; } }

			private Result DscResult { get { return this.Page.Result; } }

			public void ClickTheme(int themeNo)
			{
				// With 4 themes, 0 and 5 are ignored, as is a click on the theme already selected,
				// so only a real change reaches ChangeToTheme.
				if ((themeNo < 1 || themeNo > ThemesPageHtml.Themes.Count) || themeNo == this.SelectedThemeNo)
				{
					return;
				}

				this.ChangeToTheme(themeNo);
			}

			public void ChangeToTheme(int themeNo)
			{
				this.SelectedThemeNo = themeNo;

				var docFrame = this.Page.ContentFrame;
				// The sample image is swapped only when the content frame exists; the description
				// text and the stored theme are updated either way.
				if (docFrame != null)
				{
					docFrame.ExecuteJavaScriptAsync("document.getElementById('selectedTheme').src = '" + (FileUtils.FileToUrl(ThemesPageHtml.Themes[this.SelectedThemeNo - 1].SampleImageFile)) + "';", "about:blank");
				}

				this.Page.SetText("themeDescription", ThemesPageHtml.Themes[this.SelectedThemeNo - 1].Description);

				// Store the theme in the wizard object
				this.DscResult.DscTheme = DesignSystemCfg.Instance.Themes[this.SelectedThemeNo - 1];
			}
		}
	}
}
