/*
 * Builds the design-system theme step of the wizard. The page HTML is generated once and then
 * cached. On activation the page picks a theme if Result has none yet, then passes its 1-based
 * number to JavascriptMethods.ChangeToTheme. ChangeToTheme and the range-checked ClickTheme update
 * the sample image and description and store the chosen theme in Result.DscTheme, so the page and
 * its handlers share that state.
 */
using System;
using System.Linq;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Settings;
using LanviRa.Utils.UI.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class ThemesPage : Page
	{
		public override string Description
		{
			get
			{
				return "Design System";
			}
		}

		public override string Html
		{
			get
			{
                // Generated on first access and reused on every later access.
                if (m_html == null)
                    m_html = new ThemesPageHtml(this).TransformText();
				return m_html;

			}
		}

		public ThemesPage( State dscResult )
			: base( dscResult, new JavascriptMethods() )
		{
		}

		#region Public methods
		public override void OnActivate()
		{
            // A theme already on Result is kept. Otherwise the wizard's SelectedThemeName is
            // looked up, and the first configured theme is used when there is no name or no theme
            // matches it.
            if (Result.DscTheme == null)
            {
                if ((DesignSystemCfgSettings.Instance as DesignSystemConfigurationWizard).SelectedThemeName == null) // It's a new design system, not based on an existing one.
                {
                    Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
                }
                else
                {
                    Result.DscTheme = DesignSystemCfg.GetTheme((DesignSystemCfgSettings.Instance as DesignSystemConfigurationWizard).SelectedThemeName);
                    if (Result.DscTheme == null)
                        Result.DscTheme = DesignSystemCfg.Instance.Themes[0];
                }
            }
            ((JavascriptMethods)JavascriptMethodsClass).ChangeToTheme(DesignSystemCfg.GetThemeIndex(Result.DscTheme.Name) + 1);
            // The theme is chosen and displayed before the base activation runs.
            base.OnActivate();
		}

		#region JavascriptMethods

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			public string JsNamespace
			{
				get
				{
					return "dscTheme";
				}
			}

			public WebPage Parent
			{
				get
				{
					return (WebPage)Page;
				}
				set
				{
					Page = (ThemesPage)value;
				}
			}

            private State DscResult
            {
                get
                {
                    return Page.Result;
                }
            }

			#region Public methods
			/// <summary>
			/// Ignores numbers outside 1 to ThemesPageHtml.Themes.Count and clicks on the theme
			/// already selected. With three themes, 0 and 4 do nothing.
			/// </summary>
			public void ClickTheme( int themeNo )
			{
				if( themeNo >= 1 && themeNo <= ThemesPageHtml.Themes.Count )
				{
					if( themeNo != SelectedThemeNo )
						ChangeToTheme( themeNo );
				}
			}

			/// <summary>
			/// Theme numbers are 1-based, which is why OnActivate adds 1 to GetThemeIndex. Number 3
			/// reads ThemesPageHtml.Themes[2] for the image and description and stores
			/// DesignSystemCfg.Instance.Themes[2], so both lists are used by the same position. No
			/// range check is made here.
			/// </summary>
			public void ChangeToTheme( int themeNo )
			{
				SelectedThemeNo = themeNo;
				var iFrame = Page.ContentFrame;
				// Without a content frame the image swap is skipped, but the description and
				// Result.DscTheme are still updated.
				if( iFrame != null )
				{
					iFrame.ExecuteJavaScriptAsync( "document.getElementById('selectedTheme').src = '" + FileUtils.FileToUrl(ThemesPageHtml.Themes[SelectedThemeNo - 1].SampleImageFile) + "';", "about:blank", 1 );
				}
				Page.SetText( "themeDescription", ThemesPageHtml.Themes[SelectedThemeNo - 1].Description );
                DscResult.DscTheme = DesignSystemCfg.Instance.Themes[SelectedThemeNo - 1];
			}
			#endregion
		}

		#endregion

		#endregion
	}
}
