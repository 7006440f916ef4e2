using LanviRa.Utils.UI.Controls;
using System;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    /// <summary>
    /// Date Range Set Provider WebPage for HTML Editor configuration.
    /// </summary>
    public partial class DateRangeSetProviderWebPage : WebPage
    {
        /// <summary>
        /// On Window Loaded, set the browser(WebPage control)'s HTML content 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Control_Shown(object sender, EventArgs e)
        {
            // Unsubscribes first so the HTML is set only on the first Shown of this form; later
            // Shown events leave the page alone.
            Browser.Control.FindForm().Shown -= Control_Shown;
            Browser.SetHtml(Html);
        }

        /// <summary>
        /// Gets the user interface's HTML content.
        /// </summary>
        /// <value>The HTML.</value>
        public override string Html
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Rebuilds the HTML from the template on every read, so each call reflects the
                // current state of content.
                return content.TransformText();
            }
        }
    }
}
