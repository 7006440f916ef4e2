/*
 * Loads the HTML rendered from the content template into the browser when the owning form is
 * shown.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {
		private void Control_Shown(object sender, EventArgs e)
		{
			// The handler removes itself first, so the HTML is set only once.
			Browser.Control.FindForm().Shown -= Control_Shown;
			Browser.SetHtml(Html);
		}

		public override string Html
		{
			get {
				return content.TransformText();
			}
		}
	}
}
