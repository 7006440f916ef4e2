/*
 * Supplies the editor's page: Html renders the content template, and the handler pushes that HTML
 * into the browser once its form is shown.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.UI;
using System;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesWebPage : LanviRa.Utils.UI.Controls.WebPage
    {
        #region Events

        private void Control_Shown(object sender, EventArgs e)
        {
            //Remove the event handler started to show.
            Browser.Control.FindForm().Shown -= new EventHandler(this.Control_Shown);
            // The handler detaches itself first, so the HTML is loaded only on the first Shown.
            Browser.SetHtml(this.Html);
        }

        #endregion

        #region Properties

        public override String Html
        {
            get
            {
                // The template is rendered again on every read.
                return content.TransformText();
            }
        }

        #endregion
    }
}
