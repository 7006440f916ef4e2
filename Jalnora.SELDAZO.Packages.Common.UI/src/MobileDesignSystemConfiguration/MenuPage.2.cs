/*
 * A wizard page where the user picks the menu object and the app icon, and sees a live preview.
 * Script in the page calls the nested JavascriptMethods, which writes each choice into the Result
 * object shared through MobileDSCContainer. After each change that is stored, it rebuilds the
 * preview through MobileDSCController.GetPreview. The Parent setter has to run before any event,
 * because every event goes through the Page field it assigns.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Services;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class MenuPage : Page
    {
        /// <summary>
        /// The base receives a new JavascriptMethods; the HTML helper is built afterwards because
        /// it is handed this finished page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MenuPage(Container container)
            : base(container, new JavascriptMethods())
        {
            this.MasterPagesPageHtml = new MenuPageHtml(this);
        }

        #region Page methods & properties
        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Menu"; }
        }

        public override string Html
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The markup comes from the helper built in the constructor, so this getter relies
                // on the constructor having run.
                return MasterPagesPageHtml.Html;
            }
        }

        /// <summary>
        /// The base activation runs first, then the preview is redrawn from the current Result, so
        /// it shows any values set while the page was hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            base.OnActivate();
            ((JavascriptMethods)base.JavascriptMethodsClass).UpdatePreview();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool OnSkipped()
        {
            return base.OnSkipped();
        }
        #endregion

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace { [MethodImpl(MethodImplOptions.NoInlining)] get { return "mobileDSCMenu"; } }

            #region JavaScript accesors
            /// <summary>
            /// In the shown code this is the only place Page is assigned, and the cast throws if
            /// the wizard attaches some other WebPage type.
            /// </summary>
            public WebPage Parent { [MethodImpl(MethodImplOptions.NoInlining)] set { this.Page = (MenuPage)value; } }
            #endregion

            /// <summary>
            /// There is no local copy; reads and writes go straight to the shared
            /// Result.MenuObjectName.
            /// </summary>
            private string SelectedMenuName
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return Page.MobileDSCContainer.Result.MenuObjectName; }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { Page.MobileDSCContainer.Result.MenuObjectName = value; }
            }

            #region Javascript events
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SelectMenu(string objectName)
            {
                // The name is stored as given, with no check for null or empty, and then the
                // preview is redrawn.
                SelectedMenuName = objectName;
                UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SelectImageFromFile()
            {
                // BeginInvoke queues the dialog on the UI environment, so this call returns before
                // the user has chosen anything.
                UIServices.Environment.BeginInvoke(() =>
                    {
                        OpenFileDialog ofd = new OpenFileDialog();
                        ofd.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";

                        // If the user cancels, the stored path stays as it was and the preview is
                        // not redrawn.
                        if (ofd.ShowDialog() == DialogResult.OK)
                        {
                            Page.MobileDSCContainer.Result.AppIconMenuImagePath = ofd.FileName;
                            UpdatePreview();
                        }
                    });
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SelectImageFromKB()
            {
                UIServices.Environment.BeginInvoke(() =>
                    {
                        Genexus.Common.CustomTypes.LocalizableImageReference selectedPicture;

                        // The selection is applied only when SelectImage reports true.
                        if (GenexusUIServices.SelectImage.SelectImage(LanviRa.Utils.Context.Model, out selectedPicture))
                        {
                            // A picture with no EntityKey is ignored, so the previous icon remains
                            // in place.
                            if (selectedPicture.EntityKey != null)
                            {
                                // This fills AppIconMenuObject, while the file dialog fills
                                // AppIconMenuImagePath; neither setter clears the other.
                                Page.MobileDSCContainer.Result.AppIconMenuObject = selectedPicture;
                                UpdatePreview();
                            }
                        }
                    });
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void UpdatePreview()
            {
                // The whole preview HTML is rebuilt from Result and the current KB model and
                // placed in PreviewFrame.
                Page.SetHtml(MobileDSCController.GetPreview(Page.MobileDSCContainer.Result, UIServices.KB.CurrentModel), Page.PreviewFrame);
            }
            #endregion
        }
    }
}
