/*
 * Page whose HTML comes from rendering its content template; the browser is loaded with that HTML
 * when the hosting form is first shown.
 */
using System;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {
        #region Events

        // This event is called when the window is shown.
        void Control_Shown(object sender, EventArgs e)
        {
            (Browser.Control.FindForm()).Shown -= Control_Shown;

            Browser.SetHtml(Html);
        }
        #endregion

        #region Overrides

        public override string Html
        {
            get
            {
                // Rendered anew on every read rather than cached.
                return content.TransformText();
            }
        }
        #endregion
    }
}
