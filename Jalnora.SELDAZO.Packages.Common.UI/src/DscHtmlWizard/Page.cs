namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	using CefSharp;

	public abstract partial class Page : LanviRa.Utils.UI.HtmlWizard.Page
	{
		// Every page of the wizard hands its base the wizard's state (and its script methods, when it has any), and
		// reads it back as Result.
		protected Page(LanviRa.KBUtilities.DesignSystemConfiguration.State result, IJavascriptMethods javascriptMethods = null)
			: base(javascriptMethods)
		{
			Result = result;
		}

		public LanviRa.KBUtilities.DesignSystemConfiguration.State Result { get; }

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
