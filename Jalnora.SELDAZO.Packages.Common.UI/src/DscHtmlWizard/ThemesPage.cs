/*
 * Shows design system themes as a wizard page in an embedded browser and records the chosen theme
 * in the shared State result. The Html and Themes properties build their values on first read and
 * cache them. Setting ShowDeprecatedStyles clears both caches and calls
 * Container.SetCurrentPage(1) so they are rebuilt. OnActivate copies settings into the result,
 * picks a starting theme, waits for the browser to finish loading, and then asks the nested script
 * class to show that theme.
 */
using static LanviRa.Utils.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : Page
	{
		// The page's template, its text and its themes, kept until ShowDeprecatedStyles clears them.
		private readonly ThemesPageHtml HtmlPage;
		private string m_html;
		private List<DscTheme> m_themes;
		bool showDeprecatedStyles;

		public override string Description => "Design System";
		public override string SelectedIconName => "DesignSystem_Selected.svg";
		public override string UnselectedIconName => "DesignSystem_Normal.svg";

		public override string Html
		{
			get
			{
				if (m_html == null)
					m_html = HtmlPage.PageText;
				return m_html;
			}
		}

		public List<DscTheme> Themes
		{
			get
			{
				if (m_themes == null)
					m_themes = DesignSystemCfg.Instance.Themes.Where(IsVisibleTheme).ToList();
				return m_themes;
			}
		}

		int GetThemeIndex(string themeName)
		{
			// Matches names case-insensitively with invariant culture and returns -1 when no theme
			// has the name.
			return (Themes.FindIndex(x => string.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0));
		}

		internal bool ShowDeprecatedStyles
		{
			get { return showDeprecatedStyles; }
			set
			{
				// Both caches are cleared before the flag changes, so the next reads of Html and
				// Themes use the new filter.
				m_html = null;
				m_themes = null;
				showDeprecatedStyles = value;
				Container.SetCurrentPage(1);
			}
		}

		public ThemesPage(State dscResult)
			: base(dscResult, new JavascriptMethods())
		{
			HtmlPage = new ThemesPageHtml(this);
		}

		public override void OnActivate()
		{
			base.OnActivate();
			Result.EnableBaseColorSelection = DesignSystemCfgSettings.Instance.EnableBaseColorSelection.Value;
			Result.EnableDarkModeSelection = DesignSystemCfgSettings.Instance.EnableDarkModeSelection.Value;
			Result.EnableLanguageSelection = DesignSystemCfgSettings.Instance.EnableLanguageSelection.Value;
			Result.DefaultBaseColor = DesignSystemCfgSettings.Instance.DefaultBaseColor;
			Result.SelectedBaseColor = DesignSystemCfgSettings.Instance.DefaultBaseColor;
			Result.DefaultColorVariant = DesignSystemCfgSettings.Instance.DefaultColorVariant;
			Result.SelectedColorVariant = DesignSystemCfgSettings.Instance.DefaultColorVariant;
			// A theme already in the result is kept; otherwise the saved theme name is tried, and
			// the first visible theme is the fallback, which needs at least one visible theme.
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
			// Polls every 100 ms on the calling thread with no time limit, so the script call
			// below runs only after loading ends; the zero-based index plus 1 gives the script's
			// theme number.
			int num = 100;
			while (ContentFrame.Browser.IsLoading)
			{
				Thread.Sleep(num);
			}
			((JavascriptMethods)this.JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name) + 1);
		}

		private bool IsVisibleTheme(DscTheme x)
		{
			// A theme is visible if it is the result's theme, the saved selected theme, not marked
			// ShowWhenSelectedOnly, or deprecated styles are shown.
			string text = x.Name;
			object dscTheme = Result.DscTheme;
			if (text == ((dscTheme != null) ? ((DscTheme)dscTheme).Name : null))
			{
				return true;
			}
			if (x.Name == DesignSystemCfgSettings.Instance.SelectedThemeName)
			{
				return true;
			}
			if (!x.ShowWhenSelectedOnly)
			{
				return true;
			}
			return ShowDeprecatedStyles;
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			// The page the script methods serve, set through Parent and read by every method.
			private ThemesPage Page;
			// The number (from 1) of the theme shown, which ClickTheme and ChangeToTheme read and set.
			private int SelectedThemeNo;
			public string JsNamespace => "dscTheme";

			public WebPage Parent
			{
				get { return Page; }
				set { this.Page = (ThemesPage)value; }
			}

			private State DscResult => Page.Result;

			public void ClickTheme(int themeNo)
			{
				// Numbers outside 1 to Themes.Count are ignored, as is a click on the theme
				// already shown.
				if (themeNo >= 1 && themeNo <= Page.Themes.Count && themeNo != SelectedThemeNo)
				{
					this.ChangeToTheme(themeNo);
				}
			}

			public void ChangeToTheme(int themeNo)
			{
				SelectedThemeNo = themeNo;
				var contentFrame = Page.ContentFrame;
				if (contentFrame != null)
				{
					// The script gets the zero-based index and a list of quoted URLs for the
					// theme's sample images; for example, themeNo 2 sends index 1.
					contentFrame.ExecuteJavaScriptAsync(string.Format("setDesignSystemPreviews({0}, [{1}])", SelectedThemeNo - 1, string.Join(",", from f in Page.Themes[SelectedThemeNo - 1].SampleImageFiles
																																select "'" + FileUtils.FileToUrl(f) + "'")), "about:blank", 1);
				}
				// The result is updated even when there is no content frame to show the preview.
				DscResult.DscTheme = Page.Themes[SelectedThemeNo - 1];
			}

			public void setShowDeprecatedStyles(bool value)
			{
				Page.ShowDeprecatedStyles = value;
			}

			public JavascriptMethods()
			{
			}
		}
	}
}
