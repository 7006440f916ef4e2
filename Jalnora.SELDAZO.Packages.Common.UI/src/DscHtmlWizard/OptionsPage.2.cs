/*
 * Backs the options page of the HTML wizard. The constructor attaches the "opts" JavaScript bridge
 * and builds an OptionsPageHtml helper, and the page returns that helper's markup.
 */
using Jalnora.SELDAZO.Common.UI.Helpers;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls.Themes;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class OptionsPage : Page
	{
		public OptionsPage(Result result) : base(result, new JavascriptMethods())
		{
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
			get { return OptionsPageHtml.Html; }
		}

    }
}
