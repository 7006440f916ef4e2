/*
 * Options page of the mobile wizard. Its script methods are exposed to the page's HTML under the
 * opts namespace, and each one writes an edited field or checkbox straight into the shared
 * container's Result. Values are stored as received, with no preview refresh.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.KBUtilities;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Container = Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration.Container;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public class OptionsPage : Page
    {
        /// <summary>
        /// Builds the markup that Html returns; it is created in the constructor from this page.
        /// </summary>
        private OptionsPageHtml OptionsPageHtml;

        public OptionsPage(Container container) : base(container, new JavascriptMethods())
        {
            OptionsPageHtml = new OptionsPageHtml(this);
        }
        public override string Description => "Options";
        public override string Html => OptionsPageHtml.Html;

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private OptionsPage OptionsPage;

            public string JsNamespace => "opts";
            /// <summary>
            /// The setter casts to OptionsPage, so assigning any other page type throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent { get => OptionsPage; set => OptionsPage = (Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration.OptionsPage)value;}

            /// <summary>
            /// Each call overwrites MainObjectName with the text as sent, including an empty
            /// string.
            /// </summary>
            public void mainProgramNameChanged(string value)
            {
                OptionsPage.MobileDSCContainer.Result.MainObjectName = value;
            }

            public void mainProgramDescriptionChanged(string value)
            {
                OptionsPage.MobileDSCContainer.Result.MainObjectDescription = value;
            }

            /// <summary>
            /// Copies the checkbox state into OverwriteMainProgram; the most recent call decides
            /// the stored value.
            /// </summary>
            public void mainProgramOverwriteChecked(bool value)
            {
                OptionsPage.MobileDSCContainer.Result.OverwriteMainProgram = value;
            }

            /// <summary>
            /// Copies the checkbox state into ImportGAMObjects in the same way.
            /// </summary>
            public void importGAMObjectsChecked(bool value)
            {
                OptionsPage.MobileDSCContainer.Result.ImportGAMObjects = value;
            }
        }
    }
}
