/*
 * The Design System step of the mobile design-system wizard builds its HTML once from a template
 * and exposes JavaScript-callable methods under the mobileDSCTheme namespace. On each activation,
 * the stored preset name (or the first preset) is loaded into the shared options result. The
 * preview frame and the description text are then refreshed from those options.
 */
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class ThemesPage : Page
    {
        public override string Description => "Design System";

        public override string Html
        {
            get
            {
                // The template is transformed only on the first read, and the string is cached in
                // m_html for every later read.
                if (m_html == null)
                {
                    var templ = new ThemesPageHtml(this);
                    m_html = templ.TransformText();
                }
                return m_html;
            }
        }
        public ThemesPage(Container container) : base(container,  new JavascriptMethods()) { }
        /// <summary>
        /// Initialize runs before the base activation, so the preset is reapplied every time this
        /// page becomes active.
        /// </summary>
        public override void OnActivate()
        {
            ((JavascriptMethods)JavascriptMethodsClass).Initialize();
            base.OnActivate();
        }

        partial class JavascriptMethods : WebPage.IJavascriptMethods
        {

            public string JsNamespace => "mobileDSCTheme";

            public WebPage Parent { set { Page = (ThemesPage)value; } get { return Page; } }

            internal void Initialize()
            {
                string presetName = ((MobileDSCOptions)Page.MobileDSCContainer.Result).PresetName;
                //When no previous settings were selected, select the first one
                if (string.IsNullOrEmpty(presetName)) { SelectPreset(MobileDSCController.GetAllPresetOptions().FirstOrDefault().Name); } else { SelectPreset(presetName); }
            }

            public void SelectPreset(string presetName)
            {
                // A name that matches no preset falls back to the first preset the controller
                // returns.
                SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(p => p.Name == presetName);
                if (SelectedPreset == null) { SelectedPreset = MobileDSCController.GetAllPresetOptions().FirstOrDefault(); }
                ((MobileDSCOptions)Page.MobileDSCContainer.Result).LoadFromPreset((Preset)SelectedPreset);
                // Loading the preset overwrites the shared options, so the preview must be rebuilt
                // after it to reflect them.
                UpdateSelectedPreset();
            }

            public void UpdateSelectedPreset()
            {
                // The preview is rendered from the current options against the open model and
                // written into the preview frame. The presetDescription element then gets the
                // selected preset's description.
                Page.SetHtml(MobileDSCController.GetPreview((MobileDSCOptions)Page.MobileDSCContainer.Result, UIServices.KB.CurrentModel), Page.PreviewFrame);
                Page.SetText("presetDescription", ((Preset)SelectedPreset).Description);
            }
        }
    }
}
