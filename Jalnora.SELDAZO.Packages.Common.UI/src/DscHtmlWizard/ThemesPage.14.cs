/*
 * Runs the wizard's theme-picking step: page script calls the nested JavascriptMethods under
 * "dscTheme" with a 1-based theme number, and the chosen theme updates the preview image, the
 * description text and Result.Theme. On activation the page resolves a theme from Result, then
 * from the saved wizard settings, then from the first configured theme, and shows it through the
 * same ChangeToTheme path.
 */
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.Controls;
using static LanviRa.Utils.UI.Controls.WebPage;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.Helpers;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : Page
	{
		private partial class JavascriptMethods : IJavascriptMethods
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ClickTheme(int themeNo)
			{
				// Theme numbers are 1-based, so with three themes only 1 to 3 pass; 0, 4 or the
				// already-selected number return without change.
				if (themeNo < 1 || themeNo > ThemesPageHtml.Themes.Count || themeNo == SelectedThemeNo)
					return;

				ChangeToTheme(themeNo);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void ChangeToTheme(int themeNo)
			{
				// ChangeToTheme does no range check of its own; callers must pass a valid 1-based
				// number.
				SelectedThemeNo = themeNo;

				// preview
                if (this.Page.ContentFrame is IFrame frame)
                    frame.ExecuteJavaScriptAsync("document.getElementById('selectedTheme').src = '" + FileUtils.FileToUrl(ThemesPageHtml.Themes[SelectedThemeNo - 1].SampleImageFile) + "';", "about:blank", 1);
				this.Page.SetText("themeDescription", ThemesPageHtml.Themes[SelectedThemeNo - 1].Description);
				// Indexes DesignSystemCfg.Instance.Themes with the same number as
				// ThemesPageHtml.Themes, so it relies on both lists having the same order.
				DscResult.Theme = DesignSystemCfg.Instance.Themes[SelectedThemeNo - 1];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public JavascriptMethods() { }

			public string JsNamespace { [MethodImpl(MethodImplOptions.NoInlining)] get { return "dscTheme"; } }
			public WebPage Parent { [MethodImpl(MethodImplOptions.NoInlining)] set { this.Page = (ThemesPage)value; } }

			Result DscResult { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.Page.Result; } }
		}

		public override string Description { [MethodImpl(MethodImplOptions.NoInlining)] get { return "Design System"; } }
		
		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The template is rendered on first access only and reused from m_html afterwards.
				if (m_html == null)
				{
					m_html = new ThemesPageHtml(this).TransformText();
				}
				
				return m_html;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ThemesPage(Result dscResult): base(dscResult, new JavascriptMethods()) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			if (Result.Theme == null)
			{
				if (((DesignSystemConfigurationWizard)Jalnora.SELDAZO.Common.DesignSystemCfgSettings.Instance).SelectedThemeName != null)
					Result.Theme = DesignSystemCfg.GetTheme(((DesignSystemConfigurationWizard)Jalnora.SELDAZO.Common.DesignSystemCfgSettings.Instance).SelectedThemeName);

				// Falls back to the first configured theme when no saved name exists or the saved
				// name resolves to no theme.
				if (Result.Theme == null)
					Result.Theme = DesignSystemCfg.Instance.Themes[0];
			}

			((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.Theme.Name) + 1);

			base.OnActivate();
		}
	}
}
