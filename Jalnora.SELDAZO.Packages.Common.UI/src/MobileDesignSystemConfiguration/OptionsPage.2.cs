/*
 * A wizard page holding the main program options. Its script calls four handlers in the nested
 * JavascriptMethods, each copying one form value straight into the shared
 * MobileDSCContainer.Result. There is no validation, and unlike the menu page no preview is
 * redrawn.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class OptionsPage : Page
    {
        /// <summary>
        /// The script bridge goes to the base; the HTML helper is then built around this page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionsPage(Container container)
            : base(container, new JavascriptMethods())
        {
            this.OptionsPageHtml = new OptionsPageHtml(this);
        }

        #region Page methods & properties
        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Options"; }
        }

        public override string Html
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This delegates to the helper created in the constructor.
                return OptionsPageHtml.Html;
            }
        }

        #endregion

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace { [MethodImpl(MethodImplOptions.NoInlining)] get { return "opts"; } }


            #region JavaScript accesors
            /// <summary>
            /// The handlers below all use OptionsPage, which is set here, so this setter must run
            /// before any of them.
            /// </summary>
            public WebPage Parent { [MethodImpl(MethodImplOptions.NoInlining)] set { this.OptionsPage = (OptionsPage)value; } }
            #endregion

            #region Javascript events
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void mainProgramNameChanged(string value)
            {
                // The text is stored as typed, with no trimming or empty check.
                this.OptionsPage.MobileDSCContainer.Result.MainObjectName = value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void mainProgramDescriptionChanged(string value)
            {
                this.OptionsPage.MobileDSCContainer.Result.MainObjectDescription = value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void mainProgramOverwriteChecked(bool value)
            {
                // Checkbox states are copied as booleans, overwriting any earlier value.
                this.OptionsPage.MobileDSCContainer.Result.OverwriteMainProgram = value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void importGAMObjectsChecked(bool value)
            {
                this.OptionsPage.MobileDSCContainer.Result.ImportGAMObjects = value;
            }
            #endregion
        }
    }
}
