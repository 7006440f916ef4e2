/*
 * Page whose HTML is rebuilt from the content template on each read, and is loaded into the
 * browser once the hosting form is first shown.
 */
using System;
using System.Runtime.CompilerServices;
using LanviRa.Utils.UI.Controls;
using System.Windows.Forms;


namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class DateRangeSetProviderWebPage : WebPage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Control_Shown(object sender, EventArgs e)
        {
            // The handler removes itself first, so the HTML is loaded once per subscription.
            Browser.Control.FindForm().Shown -= Control_Shown;
			Browser.SetHtml(Html);
        }

        #region Properties
        public override string Html
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return content.TransformText();
			}
        }
        #endregion
    }
}
