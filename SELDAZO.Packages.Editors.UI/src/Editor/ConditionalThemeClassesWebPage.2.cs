/*
 * Builds its HTML from a ConditionalThemeClassesHTMLContent template and loads it into the browser
 * when the hosting form is first shown.
 */
using System;
using LanviRa.Utils.UI.Controls;
using System.Windows.Forms;

using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.FrameworkDE;

namespace SELDAZO.Packages.Editors.UI.Editor
{
	/// <summary>
	/// ConditionalThemeClasses WebPage
	/// </summary>
	public partial class ConditionalThemeClassesWebPage : WebPage
	{
		#region Data Members

        ConditionalThemeClassesHTMLContent content = new ConditionalThemeClassesHTMLContent();
        #endregion

        #region Clicking Events
        /// <summary>
        /// Unsubscribes itself first so the HTML is loaded only on the first Shown event.
        /// </summary>
        private void Control_Shown(object sender, EventArgs e)
        {
			((Form)Browser.Control.FindForm()).Shown -= new EventHandler(Control_Shown);
			Browser.SetHtml(Html);
        }

        #endregion

        #region Overrided functions

        public override string Html
        {
            get
            {
                // Runs the template on every read, so the text is regenerated each time.
                return content.TransformText();
            }
        }
        #endregion
    }
}
