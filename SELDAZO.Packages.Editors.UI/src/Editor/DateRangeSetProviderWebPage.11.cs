/*
 * Supplies page HTML from a text template and loads it into the browser when the host form is
 * shown.
 */
namespace SELDAZO.Packages.Editors.UI.Editor
{
    using System;
    using System.Windows.Forms;
    using LanviRa.Utils.UI.Controls;

    public partial class DateRangeSetProviderWebPage : LanviRa.Utils.UI.Controls.WebPage
    {
        /// <summary>
        /// The handler detaches itself first, so the HTML is set only on the first Shown.
        /// </summary>
        private void Control_Shown(object sender, EventArgs e)
        {
            ((Form)(this.Browser.Control.FindForm())).Shown -= new EventHandler(this.Control_Shown);
            this.Browser.SetHtml(this.Html);
        }

        public override string Html
        {
            // The template is rendered again on every read.
            get { return content.TransformText(); }
        }
    }
}
