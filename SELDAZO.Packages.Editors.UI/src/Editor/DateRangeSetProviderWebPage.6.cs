/*
 * Renders its HTML from a text template and loads it into the browser when the hosting form is
 * first shown.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {

        public override string Html
        {
            get
            {
                return content.TransformText();
            }
        }

        private void Control_Shown(object sender, EventArgs e)
        {            
            Form f = Browser.Control.FindForm();

            // The handler removes itself so the HTML is loaded only once.
            f.Shown -= Control_Shown;

            Browser.SetHtml(this.Html);
        }

    }
}
