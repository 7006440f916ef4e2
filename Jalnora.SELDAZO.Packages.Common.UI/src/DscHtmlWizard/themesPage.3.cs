/*
 * Runs the wizard page where the user picks a design-system theme. It supplies the page's label,
 * icons and lazily cached HTML, and it filters the configured themes into a cached list. It also
 * exposes a JavaScript bridge under the "dscTheme" namespace. On activation it copies the wizard
 * settings into the shared result, picks a starting theme, waits for the browser to load and then
 * selects that theme. Theme numbers coming from the page are 1-based, so list index equals number
 * minus one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.KBUtilities;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using CefSharp;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage :
		Page
	{
		// BL API

		public override string Description
		{
			get { return "Design System"; }
		}


		public override string SelectedIconName
		{
			get { return "DesignSystem_Selected.svg"; }
		}


		public override string UnselectedIconName
		{
			get { return "DesignSystem_Normal.svg"; }
		}


		public override string Html
		{
			get
			{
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
					// A theme is kept if it is the result's current theme, if it matches the saved
					// theme name exactly, if it is not flagged ShowWhenSelectedOnly, or if
					// deprecated styles are shown.
					m_themes = DesignSystemCfg.Instance.Themes
						.Where(x => x.Name == Result.DscTheme?.Name || x.Name == ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName || !x.ShowWhenSelectedOnly || ShowDeprecatedStyles)
						.ToList();
				}

				return m_themes;
			}
		}


		// Local API

		int GetThemeIndex(string themeName)
		{
			// Matches names ignoring case and returns -1 when no theme matches.
			return Themes.FindIndex(x => string.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		#region Javascript methods class

		private partial class JavascriptMethods :
			WebPage.IJavascriptMethods
		{
			public string JsNamespace => "dscTheme";
			public WebPage Parent
			{
				get { return (WebPage)this.Page; }
				set { this.Page = (ThemesPage)value; }
			}

			LanviRa.KBUtilities.DesignSystemConfiguration.State DscResult => ((ThemesPage)this.Page).Result;


			public void ClickTheme(int themeNo)
			{
				// Ignores numbers outside 1..Count and a click on the theme that is already
				// selected. With 3 themes, for example, 0 and 4 do nothing.
				if (themeNo <= 0)
				{
					return;
				}
				if (themeNo > ((ThemesPage)this.Page).Themes.Count)
				{
					return;
				}
				if (themeNo == this.SelectedThemeNo)
				{
					return;
				}

				this.ChangeToTheme(themeNo);
			}

			/// <summary>
			/// Does no range check, so callers must pass a number from 1 to Count.
			/// </summary>
			public void ChangeToTheme(int themeNo)
			{
				this.SelectedThemeNo = themeNo;

				if (((ThemesPage)this.Page).ContentFrame is IFrame previewFrame)
				{
					// Theme 2 with two sample images becomes setDesignSystemPreviews(1,
					// ['url1','url2']), a zero-based index plus quoted file URLs.
					previewFrame.ExecuteJavaScriptAsync(
						$"setDesignSystemPreviews({this.SelectedThemeNo - 1}, [{string.Join(",", ((ThemesPage)this.Page).Themes[this.SelectedThemeNo - 1].SampleImageFiles.Select(f => "'" + LanviRa.Utils.FileUtils.FileToUrl(f) + "'"))}])",
						"about:blank", 1 );
				}

				// Updates the result even when the frame is not an IFrame and no preview is sent.
				DscResult.DscTheme = ((ThemesPage)this.Page).Themes[this.SelectedThemeNo - 1];
			}

			public void setShowDeprecatedStyles(bool value)
			{
				((ThemesPage)this.Page).ShowDeprecatedStyles = value;
			}
		}

		#endregion

		bool showDeprecatedStyles;
		internal bool ShowDeprecatedStyles
		{
			get => showDeprecatedStyles;
			set
			{
				// Clearing both caches makes the next reads of Html and Themes rebuild them with
				// the new flag.
				m_html = null;             // Regenerate the HTML
				m_themes = null;
				showDeprecatedStyles = value;

				Container.SetCurrentPage(1);
			}
		}

		#region Construction and activation

		public ThemesPage(LanviRa.KBUtilities.DesignSystemConfiguration.State dscResult) :
			base(dscResult, new JavascriptMethods())
		{
			HtmlPage = new ThemesPageHtml(this);
		}

		public override void OnActivate()
		{
			base.OnActivate();

			base.Result.EnableBaseColorSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableBaseColorSelection.Value;
			base.Result.EnableDarkModeSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableDarkModeSelection.Value;
			base.Result.EnableLanguageSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableLanguageSelection.Value;

			base.Result.DefaultBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
			// Each activation resets the selected base color and variant to their defaults.
			base.Result.SelectedBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
			base.Result.DefaultColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;
			base.Result.SelectedColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;

			// Check settings for this page

			if (Result.DscTheme == null)
			{
				// The starting theme comes from the existing result, then from the saved theme
				// name, and otherwise from the first filtered theme.
				if (((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName is string themeName)
				{
					Result.DscTheme = (DesignSystemCfg.GetTheme(themeName));
				}

				if (Result.DscTheme == null)
				{
					Result.DscTheme = this.Themes[0];
				}
			}

			// Polls every 100 ms, blocking this thread until the browser has loaded, so the later
			// JavaScript call reaches the loaded page.
			while (this.ContentFrame.Browser.IsLoading)
			{
				Thread.Sleep(100);
			}

			// Finally, select the initial Theme
			((JavascriptMethods)this.JavascriptMethodsClass).ChangeToTheme(this.GetThemeIndex(Result.DscTheme.Name) + 1);
		}

		#endregion
	}
}
