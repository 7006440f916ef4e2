/*
 * Runs the design-system theme step of the HTML wizard. It shows the visible themes, keeps the
 * chosen one in the shared wizard result and sends its preview images to the browser frame. Script
 * calls come in through JavascriptMethods using 1-based theme numbers, and these map onto the
 * 0-based Themes list. The visible list and the page HTML are cached, and both are rebuilt when
 * deprecated styles are toggled. On activation the result takes its defaults from settings before
 * the current theme is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : LanviRa.Utils.UI.HtmlWizard.Page
	{
		public override string Description => "Design System";
		public override string SelectedIconName => "DesignSystem_Selected.svg";
		public override string UnselectedIconName => "DesignSystem_Normal.svg";
		/// <summary>
		/// Built once on first read; ShowDeprecatedStyles clears it so the next read produces HTML
		/// for the new theme list.
		/// </summary>
		public override string Html { get { return m_html ?? (m_html = HtmlPage.PageText); } }

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace => "dscTheme";

			public WebPage Parent
			{
				get { return (WebPage)Page; }
				set { Page = (ThemesPage)value; }
			}

			private LanviRa.KBUtilities.DesignSystemConfiguration.State DscResult => Page.Result;
			public void ClickTheme(int themeNo)
			{
				// Numbers are 1-based, so with 3 themes only 1 to 3 pass, and clicking the already
				// selected theme does nothing.
				if (themeNo == SelectedThemeNo || themeNo < 1 || themeNo > ((ThemesPage)Page).Themes.Count)
					return;

				ChangeToTheme(themeNo);
			}
			
			/// <summary>
			/// Has no range check of its own, so callers must pass a number from 1 to Themes.Count.
			/// </summary>
			public void ChangeToTheme(int themeNo)
			{
				SelectedThemeNo = themeNo;

				var frame = Page.ContentFrame;
				if (frame != null)
				{
					//explicitly run in browser context. Needed to show thumbnail images from a path on local filesystem.
					frame.ExecuteJavaScriptAsync(string.Format("setDesignSystemPreviews({0}, [{1}])", SelectedThemeNo - 1, string.Join(",", ((ThemesPage)Page).Themes[SelectedThemeNo - 1].SampleImageFiles.Select(f => "'" + FileUtils.FileToUrl(f) + "'"))), "about:blank", 1);
				}

				// Stored even when there is no frame, so the result stays in step with the
				// selection.
				DscResult.DscTheme = ((ThemesPage)Page).Themes[SelectedThemeNo - 1];
			}

			public void setShowDeprecatedStyles(bool value)
			{
				((ThemesPage)this.Page).ShowDeprecatedStyles = value;
			}
		}

		private int GetThemeIndex(string themeName)
		{
			// Names are matched ignoring case, and -1 is returned when none matches.
			return Themes.FindIndex(x => string.Compare(x.Name, themeName, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		/// <summary>
		/// A theme marked ShowWhenSelectedOnly stays hidden unless it is the theme named in
		/// settings or the one already in the result.
		/// </summary>
		private bool IsThemeVisible(DscTheme x)
		{
			if (ShowDeprecatedStyles)
				return true;

			if (!x.ShowWhenSelectedOnly)
				return true;

			if (x.Name == ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName)
				return true;

			if (x.Name == Result.DscTheme?.Name)
				return true;

			return false;
		}

		internal bool ShowDeprecatedStyles
		{
			get => showDeprecatedStyles;
			set
			{
				showDeprecatedStyles = value;
				// Clearing both caches makes Themes refilter and Html regenerate when page 1 is
				// shown again.
				m_html = null;
				m_themes = null;
				Container.SetCurrentPage(1);
			}
		}

		public List<DscTheme> Themes => m_themes ?? (m_themes = DesignSystemCfg.Instance.Themes.Where(x => IsThemeVisible(x)).ToList());

		public ThemesPage(LanviRa.KBUtilities.DesignSystemConfiguration.State dscResult) : base(dscResult, new JavascriptMethods())
		{
			HtmlPage = new ThemesPageHtml(this);
		}

		public override void OnActivate()
		{
			base.OnActivate();

			// Settings name first, then the first visible theme, which requires Themes to be
			// non-empty.
			if (Result.DscTheme == null)
			{
				if (((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName != null)
					Result.DscTheme = DesignSystemCfg.GetTheme(((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).SelectedThemeName);
				if (Result.DscTheme == null)
					Result.DscTheme = Themes[0];
			}

			Result.EnableBaseColorSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableBaseColorSelection.Value;
			Result.EnableDarkModeSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableDarkModeSelection.Value;
			Result.EnableLanguageSelection = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).EnableLanguageSelection.Value;
			Result.DefaultBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
			// Each activation resets the selected base color and variant to the configured
			// defaults.
			Result.SelectedBaseColor = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultBaseColor;
			Result.DefaultColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;
			Result.SelectedColorVariant = ((DesignSystemConfigurationWizard)DesignSystemCfgSettings.Instance).DefaultColorVariant;

			// wait for the browser to finish loading before showing the previews
			while (ContentFrame.Browser.IsLoading)
				System.Threading.Thread.Sleep(100);

			((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(GetThemeIndex(Result.DscTheme.Name) + 1);
		}

	}
}
