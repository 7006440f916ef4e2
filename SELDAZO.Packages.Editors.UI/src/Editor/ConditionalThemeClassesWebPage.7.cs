/*
 * Web page whose HTML comes from a generated template and is pushed into the browser only once the
 * hosting form is first shown.
 */
using System;
using LanviRa.Utils.UI.Controls;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.UI.Framework.Helper;
using LanviRa.Utils.UI;
using SELDAZO.Packages.Editors.UI.Editor;
using LanviRa.Resources;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesWebPage : WebPage
	{
		/// <summary>
		/// Loads the page content once the form is shown
		/// </summary>
		void Control_Shown( object sender, EventArgs e )
		{
			// The handler unsubscribes itself first, so the HTML is set only once.
			this.Browser.Control.FindForm().Shown -= new EventHandler( Control_Shown );
			this.Browser.SetHtml( this.Html );
		}
		public override string Html
		{
			get
			{
				// The text is regenerated from the template on each read.
				return content.TransformText();
			}
		}
	}
}
