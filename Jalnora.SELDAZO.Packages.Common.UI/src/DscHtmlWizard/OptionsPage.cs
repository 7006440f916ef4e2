/*
 * Takes the option choices made in an embedded page's script and stores each one in the shared
 * wizard state. The constructor builds the template from the page itself and registers a
 * script-method object, whose callbacks reach that state through Parent, so Parent must be set
 * before any callback runs.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using LanviRa.KBUtilities;

	using LanviRa.Utils.UI.Controls;
	using LanviRa.Utils.UI.HtmlWizard;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	public partial class OptionsPage : Page
	{
		// The page's template, set by the constructor and read by Html.
		private readonly OptionsPageHtml OptionsPageHtml;

		public OptionsPage(LanviRa.KBUtilities.DesignSystemConfiguration.State result)
			: base(result, new JavascriptMethods())
		{
			// Runs after the base constructor, so the template receives a page whose Result is
			// already set.
			OptionsPageHtml = new OptionsPageHtml(this);
		}

		public override string Description
		{
			get
			{
				return "Options";
			}
		}

		public override string Html
		{
			get
			{
				return OptionsPageHtml.Html;
			}
		}

		private partial class JavascriptMethods : WebPage.IJavascriptMethods
		{
			// The page the script methods serve, set through Parent and read by every method.
			private OptionsPage OptionsPage;
			public string JsNamespace
			{
				get
				{
					return "opts";
				}
			}
			public WebPage Parent 
			{
				set 
				{
					// Assigning a page of any other type makes this cast throw.
					OptionsPage = (OptionsPage)value;
				}
				get
				{
					return OptionsPage;
				}
			}

			/// <summary>
			/// Stores the value as given with no checks, so a null or empty name is kept.
			/// </summary>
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

			public void resetStyleChecked(bool value)
			{
				OptionsPage.Result.ResetStyle = value;
			}
		}
	}
}
