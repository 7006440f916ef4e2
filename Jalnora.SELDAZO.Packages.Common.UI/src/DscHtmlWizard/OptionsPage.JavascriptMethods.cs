/*
 * Takes values posted by the options page script and copies each one straight into the wizard
 * Result's master page and theme settings, with no validation and no check for a changed value.
 */
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class OptionsPage
	{
		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{			
			public string JsNamespace { get; } = "opts";

			public WebPage Parent
			{
				set
				{
					// This cast throws if the bridge is attached to any page other than an
					// OptionsPage. Every handler below reads through this reference, so it must be
					// set before any of them runs.
					OptionsPage = (OptionsPage)value;
				}
			}

			public void masterpageNameChanged(string value)
			{
				OptionsPage.Result.OutMasterPageName = value;
			}

			public void masterpageDescriptionChanged(string value)
			{
				OptionsPage.Result.OutMasterPageDescription = value;
			}

			public void masterpageOverwriteChecked(bool value)
			{
				OptionsPage.Result.OverwriteMasterPage = value;
			}

			public void masterpageSetAsDefaultChecked(bool value)
			{
				OptionsPage.Result.SetDefaultMasterPage = value;
			}

			public void themeSetAsDefaultChecked(bool value)
			{
				OptionsPage.Result.SetDefaultTheme = value;
			}
		}
	}
}
