/*
 * Drives a wizard page where the user picks a design-system theme. The page's HTML calls the
 * JavascriptMethods under the "dscTheme" namespace. ClickTheme passes a valid new choice to
 * ChangeToTheme, which sends that theme's preview images to the browser and stores the theme in
 * Result. OnActivate copies defaults from the configuration settings into Result, settles on a
 * theme, waits for the browser to finish loading and then selects that theme. The cached HTML and
 * theme list are shared state, and ShowDeprecatedStyles clears both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.UI.Framework;

using CefSharp;

using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.KBUtilities.DesignSystemConfiguration.UI;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{	
	public partial class ThemesPage : Page
	{
		public override string Description { get { return "Design System"; } }

		public override string SelectedIconName { get { return "DesignSystem_Selected.svg"; } }
		public override string UnselectedIconName { get { return "DesignSystem_Normal.svg"; } }

		public override string Html
		{ 
			get 
			{
				// The text is built once and cached. ShowDeprecatedStyles resets it to null so it
				// is rebuilt.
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
				// A theme is kept if it is the theme already in Result, the theme named in
				// settings, not limited to show-when-selected, or if deprecated styles are shown.
				if (m_themes == null)
					m_themes = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Instance.Themes.Where(x => x.Name == Result.DscTheme?.Name || 
						x.Name == ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName ||
						!x.ShowWhenSelectedOnly || ShowDeprecatedStyles)
						.ToList();
				return m_themes;
			}
		}

		private int GetThemeIndex(string themeName)
		{
			// Returns -1 when no name matches, ignoring case.
			return Themes.FindIndex(x => string.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		internal bool ShowDeprecatedStyles
		{
			get
			{
				return showDeprecatedStyles;
			}
			set
			{
				// Both caches are cleared first so the next read rebuilds the HTML and list under
				// the new filter. The container is then set to page 1.
				m_html = null;
				m_themes = null;
				showDeprecatedStyles = value;
				Container.SetCurrentPage(1);
			}
		}		

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public WebPage Parent {  get { return Page; }  set { Page = (ThemesPage)value; }  }

			public string JsNamespace { get { return "dscTheme"; } }

			private State DscResult
			{
				get
				{
					return Page.Result;
				}
			}

			public void ClickTheme(int themeNo)
			{
				// themeNo is 1-based, so the range is 1 to Themes.Count. Values outside it are
				// ignored.
				if (themeNo < 1 || themeNo > ((ThemesPage)Page).Themes.Count)
				{
					return;
				}

				// Choosing the theme that is already selected does nothing.
				if(themeNo == SelectedThemeNo)
				{
					return;
				}
				ChangeToTheme(themeNo);
			}

			public void ChangeToTheme(int themeNo)
			{
				SelectedThemeNo = themeNo;

				IFrame activeFrame = Page.ContentFrame;
				if (activeFrame != null)
				{
					// The script gets a 0-based index. For example, themeNo 3 sends index 2 and
					// that theme's sample image files as quoted URLs.
					activeFrame.ExecuteJavaScriptAsync(String.Format("setDesignSystemPreviews({0}, [{1}])", SelectedThemeNo - 1, string.Join(",", ((ThemesPage)Page).Themes[SelectedThemeNo - 1].SampleImageFiles.Select(f => "'" + FileUtils.FileToUrl(f) + "'"))), "about:blank", 1);
				}
				// Result is updated even when there is no frame to preview in.
				DscResult.DscTheme = ((ThemesPage)Page).Themes[SelectedThemeNo - 1];
			}

			public void setShowDeprecatedStyles(bool value)
			{
				((ThemesPage)Page).ShowDeprecatedStyles = value;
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

			Result.EnableBaseColorSelection = ((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).EnableBaseColorSelection.Value;
			Result.EnableDarkModeSelection = ((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).EnableDarkModeSelection.Value;
			Result.EnableLanguageSelection = ((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).EnableLanguageSelection.Value;

			Result.DefaultBaseColor = ((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).DefaultBaseColor;

			// On each activation, the selection is reset to the default color.
			Result.SelectedBaseColor = Result.DefaultBaseColor;

			Result.DefaultColorVariant = ((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).DefaultColorVariant;

			Result.SelectedColorVariant = Result.DefaultColorVariant;

			// The theme is taken, in order, from the one already in Result, then the theme named
			// in settings, then the first theme in the list.
			if (Result.DscTheme == null)
			{
				if (((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).SelectedThemeName != null)
				{
					Result.DscTheme = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.GetTheme(((DesignSystemConfigurationWizard)LanviRa.Utils.DesignSystemCfg.DesignSystemCfgSettings.Instance).SelectedThemeName);
				}
				if (Result.DscTheme == null)
				{
					Result.DscTheme = Themes[0];
				}
			}

			// Polls every 100 ms until the browser stops loading, so the preview script below runs
			// on a loaded page. The 0-based index from GetThemeIndex then gets 1 added to make it
			// 1-based.
			while (ContentFrame.Browser.IsLoading)
			{
				System.Threading.Thread.Sleep(100);
			}

			((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name) + 1);
		}
	}
}
