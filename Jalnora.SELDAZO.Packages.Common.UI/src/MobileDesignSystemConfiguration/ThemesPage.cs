/*
 * Design-system theme page for the mobile configuration, exposing preset selection to page script
 * under the "mobileDSCTheme" namespace. Activation runs Initialize, which selects the stored
 * preset or else the first available one. The chosen preset is loaded into the container's result,
 * and the preview frame and preset description are refreshed. These calls use the Page field, so
 * Parent must already point at this page.
 */
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class ThemesPage : Page
    {
        public override string Description => "Design System";

        public override string Html
        {
            get
            {
                // The HTML is generated on first access and cached in m_html, so later reads reuse
                // it.
                if( this.m_html == null )
                {
                    this.m_html = new ThemesPageHtml(this).TransformText();
                }

                return this.m_html;
            }
        }

        public ThemesPage(Container container) : base(container, new JavascriptMethods())
        {
        }

        public override void OnActivate()
        {
            ((JavascriptMethods)this.JavascriptMethodsClass).Initialize();
            base.OnActivate();
        }

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private ThemesPage Page;

            private Preset SelectedPreset;

            public string JsNamespace => "mobileDSCTheme";

            public WebPage Parent { set => this.Page = ( ThemesPage ) value; get => this.Page; }

            public JavascriptMethods()
            {
            }

            internal void Initialize()
            {
                // The cast requires the container's result to be a MobileDSCOptions.
                string presetName = ((MobileDSCOptions)this.Page.MobileDSCContainer.Result).PresetName;

                if( string.IsNullOrEmpty(presetName) )
                {
                    // With no stored name, the first preset option is chosen.
                    this.SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name);
                }
                else
                {
                    this.SelectPreset(presetName);
                }
             }

            public void SelectPreset(string presetName)
            {
                SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
                // An unknown name falls back to the first preset, so a stale stored name still
                // yields a selection.
                if( SelectedPreset == null )
                {
                    SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault();
                }
                this.Page.MobileDSCContainer.Result.LoadFromPreset(SelectedPreset);
                // Loading into the result comes before the refresh so the preview shows the new
                // preset's values.
                UpdateSelectedPreset();
            }

            public void UpdateSelectedPreset()
            {
                this.Page.SetHtml(MobileDSCController.GetPreview(this.Page.MobileDSCContainer.Result, UIServices.KB.CurrentModel), this.Page.PreviewFrame);
                this.Page.SetText("presetDescription", SelectedPreset.Description);
            }
        }
    }
}
