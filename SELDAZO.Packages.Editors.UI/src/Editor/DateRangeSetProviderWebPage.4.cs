/*
 * Web page for the date-range-set editor that loads template-generated HTML when its form is first
 * shown.
 */
using LanviRa.Utils.UI.Controls;
using System;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class DateRangeSetProviderWebPage : WebPage
	{
		void Control_Shown(object sender, EventArgs e)
		{
			{
				// Unhooking first makes later Shown events skip the reload.
				Browser.Control.FindForm().Shown -= Control_Shown;
				Browser.SetHtml(Html);
			}
		}

		public override string Html
		{
			get
			{
				DateRangeSetProviderEditorHTMLContent content = new DateRangeSetProviderEditorHTMLContent();
				return content.TransformText();
			}
		}
	}
}
