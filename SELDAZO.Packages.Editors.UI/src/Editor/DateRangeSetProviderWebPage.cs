/*
 * Supplies HTML built by the content template, and loads it into the browser the first time the
 * hosting form is shown.
 */
using LanviRa.Utils.UI.Controls;
using System;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {
        private void Control_Shown(object sender, EventArgs e)
        {
            Browser.Control.FindForm().Shown -= Control_Shown;

            Browser.SetHtml(Html);
        }


        public override string Html => content.TransformText();
    }
}
