/*
 * Lets the user pick the menu object and the menu's app icon, keeps each choice in the shared
 * container's Result, and shows a preview rendered from it. The page gives its base a new
 * script-methods object, and those methods reach the page back through Parent. Every handler that
 * changes Result ends in UpdatePreview, and activating the page redraws the preview too.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Container = Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration.Container;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class MenuPage : Page
    {
        /// <summary>
        /// Builds the markup that Html returns; it is created in the constructor from this page.
        /// </summary>
        private MenuPageHtml MasterPagesPageHtml;

        public MenuPage(Container container) : base(container, new JavascriptMethods())
        {
            MasterPagesPageHtml = new MenuPageHtml(this);
        }
        public override string Description => "Menu";
        public override string Html => MasterPagesPageHtml.Html;

        public override void OnActivate()
        {
            // Base activation runs first, then the preview is rebuilt so it matches the current
            // Result when the page is shown.
            base.OnActivate();
            (JavascriptMethodsClass as JavascriptMethods).UpdatePreview();
        }

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private MenuPage Page;

            public string JsNamespace => "mobileDSCMenu";
            /// <summary>
            /// The setter casts to MenuPage, so assigning any other page type throws
            /// InvalidCastException.
            /// </summary>
            public WebPage Parent { set => Page = (MenuPage)value; get => Page; }

            private string SelectedMenuName
            {
                get { return Page.MobileDSCContainer.Result.MenuObjectName; }
                set { Page.MobileDSCContainer.Result.MenuObjectName = value; }
            }

            public void SelectMenu(string objectName)
            {
                SelectedMenuName = objectName;
                UpdatePreview();
            }

            public void SelectImageFromFile()
            {
                // The dialog is queued through UIServices.Environment.BeginInvoke rather than
                // opened inside the script call, so Result changes only when that queued work
                // runs.
                UIServices.Environment.BeginInvoke(() =>
                {
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    fileDialog.Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG";
                    // If the dialog is cancelled, the stored path and the preview stay as they
                    // were; on OK the full file path is stored.
                    if (fileDialog.ShowDialog() == DialogResult.OK)
                    {
                        Page.MobileDSCContainer.Result.AppIconMenuImagePath = fileDialog.FileName;
                        UpdatePreview();
                    }
                });
            }

            public void SelectImageFromKB()
            {
                UIServices.Environment.BeginInvoke(() =>
                {
                    // The image is taken only when the selector returns true and the reference has
                    // an entity key; otherwise nothing changes.
                    if (GenexusUIServices.SelectImage.SelectImage(Context.Model, out LocalizableImageReference localizableImageReference) && localizableImageReference.EntityKey != null)
                    {
                        Page.MobileDSCContainer.Result.AppIconMenuObject = localizableImageReference;
                            UpdatePreview();
                    }
                });
            }

            /// <summary>
            /// Renders preview HTML from Result and the KB's current model, then loads it into the
            /// page's preview frame.
            /// </summary>
            public void UpdatePreview() => Page.SetHtml(MobileDSCController.GetPreview(Page.MobileDSCContainer.Result, UIServices.KB.CurrentModel), Page.PreviewFrame);
        }
    }
}
