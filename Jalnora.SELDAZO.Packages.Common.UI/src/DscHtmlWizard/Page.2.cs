/*
 * Clears the ThemeChanged flag on the page's Container. If Container is not a Container, the
 * as-cast yields null and reading the flag throws.
 */
using LanviRa.Utils.UI.Controls.Themes;
using LanviRa.Utils.UI.HtmlWizard;
using CefSharp;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public abstract partial class Page : LanviRa.Utils.UI.HtmlWizard.Page
	{
		public void SetWaitHtml(IFrame frame)
		{
			if ((Container as Container).ThemeChanged)
			{
				(Container as Container).ThemeChanged = false;
			}
		}


    }
}
