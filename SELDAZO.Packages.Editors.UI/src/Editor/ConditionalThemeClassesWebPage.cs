/*
 * Fills the hosting browser with HTML generated from a template when its form is shown.
 */
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework;
using LanviRa.Utils.UI.Controls;
using System;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    public partial class ConditionalThemeClassesWebPage : WebPage
    {
        private void Control_Shown(object sender, EventArgs e)
        {
            // Detaching first makes the handler run only once per subscription.
            Browser.Control.FindForm().Shown -= Control_Shown;

            Browser.SetHtml(Html);
        }

        /// <summary>
        /// Regenerated from the template on every read.
        /// </summary>
        public override string Html => content.TransformText();
    }
}
