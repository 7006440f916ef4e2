/*
 * Web page whose HTML is the output of the content template's TransformText.
 */
using LanviRa.Utils.UI.Controls;
using Jalnora.SELDAZO.Common;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class DateRangeSetProviderWebPage : LanviRa.Utils.UI.Controls.WebPage
	{
		private void Control_Shown(object sender, EventArgs e)
		{
			// Unsubscribed first so the HTML is loaded only on the form's first Shown event.
			base.Browser.Control.FindForm().Shown -= Control_Shown;
			base.Browser.SetHtml(Html);
		}

		public override string Html
		{
			get
			{
				return content.TransformText();
			}
		}
	}
}
