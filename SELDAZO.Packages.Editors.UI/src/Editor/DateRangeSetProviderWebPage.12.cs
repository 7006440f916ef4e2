/*
 * Renders a web page whose HTML comes from a text template and loads it into the browser once the
 * hosting form is first shown.
 */
using System.CodeDom.Compiler;
using Artech.Architecture.Common.Services;
using LanviRa.Utils.UI.Controls;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Control_Shown(object sender, System.EventArgs e)
        {
            // The handler unsubscribes itself, so the HTML is loaded only on the first Shown
            // event.
            this.Browser.Control.FindForm().Shown -= new System.EventHandler(Control_Shown);
            this.Browser.SetHtml(this.Html);
        }

        public override string Html
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The template is transformed anew on every read; nothing is cached.
                return content.TransformText();
            }
        }
    }
}
