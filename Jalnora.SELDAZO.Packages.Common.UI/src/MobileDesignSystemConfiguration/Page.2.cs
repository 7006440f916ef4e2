/*
 * Gives every wizard page typed access to the shared container and lets a page clear its theme
 * change flag.
 */
using CefSharp;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public abstract partial class Page : LanviRa.Utils.UI.HtmlWizard.Page
    {
        /// <summary>
        /// Because of the as cast, this is null when the wizard's container is some other type.
        /// </summary>
        public Container MobileDSCContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.Container as Container; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWaitHtml(IFrame frame)
        {
            // Only a set flag is reset, and nothing else changes.
            if (MobileDSCContainer.ThemeChanged)
            {
                this.MobileDSCContainer.ThemeChanged = false;
            }
        }
    }
}
