using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils.UI.HtmlWizard;
using Container = Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration.Container;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public abstract class Page : LanviRa.Utils.UI.HtmlWizard.Page
    {
        /// <summary>
        /// Null when the wizard container is not this Container type.
        /// </summary>
        public Container MobileDSCContainer => Container as Container;

        /// <summary>
        /// Clears ThemeChanged so later checks see no pending theme change.
        /// </summary>
        public void SetWaitHtml(IFrame frame) {if (MobileDSCContainer.ThemeChanged) MobileDSCContainer.ThemeChanged = false;}
    }
}
