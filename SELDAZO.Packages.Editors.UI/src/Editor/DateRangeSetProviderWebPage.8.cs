/*
 * Renders the date range set provider editor HTML from the current Value and loads it into the
 * browser when the hosting form is shown.
 */
using System;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class DateRangeSetProviderWebPage : LanviRa.Utils.UI.Controls.WebPage
	{
		private void Control_Shown(object sender, EventArgs e)
		{
			// Unsubscribing first means the HTML is loaded only on the first Shown event.
			this.Browser.Control.FindForm().Shown -= Control_Shown;
			Browser.SetHtml(this.Html);
		}

		public override string Html
		{
			get
			{
				var content = new DateRangeSetProviderEditorHTMLContent { Value = ((DateRangeSetProviderHTMLEditor)Value) };
				return content.TransformText();
			}
		}
	}
}
