using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI.Controls;
using System;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	public partial class ConditionalThemeClassesWebPage : WebPage
    {
		void Control_Shown(object sender, EventArgs e)
		{
			//para saber cuando se termina de construir el browser
			Browser.Control.FindForm().Shown -= Control_Shown;
			//very important to render html after browser is loaded
			Browser.SetHtml(Html);
		}

		public override string Html => content.TransformText();
    }
}
