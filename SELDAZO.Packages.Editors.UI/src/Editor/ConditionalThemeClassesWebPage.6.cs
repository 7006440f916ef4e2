/*
 * Web page for conditional theme classes whose HTML comes from a text template and is loaded into
 * the browser when its form is shown.
 */
using System;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesWebPage : LanviRa.Utils.UI.Controls.WebPage
	{
		private void Control_Shown(object sender, EventArgs e)
		{
			// Unsubscribing first means later Shown events do not reload the HTML.
			this.Browser.Control.FindForm().Shown -= Control_Shown;
			this.Browser.SetHtml(this.Html);
		}

		public override string Html => content.TransformText();
	}
}
