using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils.UI.HtmlWizard;
using Container = Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration.Container;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public abstract partial class Page : LanviRa.Utils.UI.HtmlWizard.Page
    {
        // Every page of the mobile wizard hands its base the container and its script methods. The page belongs to the
        // container from the start, so it reaches its Result.
        protected Page(Container container, IJavascriptMethods javascriptMethods) : base(javascriptMethods)
        {
            Container = container;
        }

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
