/*
 * Web page that renders content.TransformText() as HTML into its browser once the hosting form
 * appears.
 */
using System;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesWebPage : WebPage
	{
		private void Control_Shown( object sender, EventArgs e )
		{
			// Unsubscribes first, so later Shown events don't reload the HTML.
			this.Browser.Control.FindForm().Shown -= new EventHandler(Control_Shown);
			this.Browser.SetHtml( this.Html );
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
