namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using CefSharp;

	public abstract class Page : LanviRa.Utils.UI.HtmlWizard.Page
	{
		/// <summary>
		/// The frame argument is never used; the only effect is clearing a pending theme change.
		/// </summary>
		public void SetWaitHtml(IFrame frame)
		{
			if ((Container as Container).ThemeChanged)
			{
				(Container as Container).ThemeChanged = false;
			}
		}
	}
}
