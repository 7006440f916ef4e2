/*
 * Manages the Colors page of the mobile design system options by linking a web page's JavaScript
 * calls to the options object held by the page's container. Script calls under the "colors"
 * namespace either pick a color scheme or edit a single color. Each change writes into the shared
 * MobileDSCOptions result and then re-renders the preview frame. Scheme changes also send the
 * scheme's resolved colors back to the page as JSON.
 */
using Artech.Architecture.UI.Framework.Services;
using LanviRa.KBUtilities;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using LanviRa.Utils.DesignSystemCfg;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public class ColorsPage : Page
    {
        public override string Description => "Colors";
        public override string Html => OptionsPageHtml.Html;

        /// <summary>
        /// Every read and write on this page goes to this one container result, so changes made
        /// here are held in the container's options.
        /// </summary>
        public MobileDSCOptions Result => (MobileDSCOptions)this.MobileDSCContainer.Result;
        public string ThemeName => Result.ThemeName;

        class JavascriptMethods : WebPage.IJavascriptMethods
        {
            ColorsPage ColorsPage;

            public string JsNamespace => "colors";

            /// <summary>
            /// The setter casts the assigned page, so these methods work only when attached to a
            /// ColorsPage.
            /// </summary>
            public WebPage Parent { get => ColorsPage; set => ColorsPage = (ColorsPage)value; }

            public void ColorSchemeClicked(string colorSchemeName)
            {
                SelectColorScheme(colorSchemeName);
            }

            public void ColorItemChanged(string colorName, string value)
            {
                // An unknown color name changes nothing, but the preview is still rebuilt.
                var c = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == colorName);
                if (c != null)
                {
                    c.Value = value;
                }
                UpdatePreview();
            }

            public void SelectColorScheme(string colorSchemeName)
            {
                // An unchanged name is skipped, so colors are not resent and the preview is not
                // rebuilt; names that are not among the theme's schemes are ignored.
                if (this.ColorsPage.Result.ColorSchemeName == colorSchemeName) return;
                if(MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) != null)
                {
                    SetColorScheme(colorSchemeName);
                }
            }

            public void SetColorScheme(string colorSchemeName)
            {
                ColorsPage.Result.ColorSchemeName = colorSchemeName;
                // The loop below reads SelectedColors after this call, so the payload reflects
                // whatever this call leaves there.
                ColorsPage.Result.SetColorsFromScheme();

                // Builds one entry per theme color, in theme order; the empty Value and false
                // Enabled are placeholders that the loop overwrites.
                var Colors = new ColorScheme()
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(
                        MobileDSCController.GetThemeColors(ColorsPage.ThemeName).Select(x => new ColorValue()
                        {
                            Id = x.Name,
                            Value = string.Empty,
                            Enabled = false,
                        })),
                };

                foreach(var item in Colors.Colors)
                {
                    item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
                    item.Enabled = true;
                }

                // For a scheme "Dark" with theme colors Primary and Accent, this yields
                // {"Id":"Dark","Colors":[{"Id":"Primary","Value":…,"Enabled":true},{"Id":"Accent",…}]}.
                var colors = JsonConvert.SerializeObject(Colors);
                ColorsPage.RaiseEvent("colorSchemeChanged", colors);
                UpdatePreview();
            }

            public void UpdatePreview()
            {
                // The preview is built from the whole options result against the KB's current
                // model.
                var preview = MobileDSCController.GetPreview(ColorsPage.Result, UIServices.KB.CurrentModel);
                ColorsPage.SetHtml(preview, ColorsPage.PreviewFrame);
            }

            /// <summary>
            /// Defines the JSON shape sent with colorSchemeChanged.
            /// </summary>
            class ColorScheme
            {
                public string Id { get; set; }
                public List<ColorValue> Colors { get; set; }
            }

            class ColorValue
            {
                public string Id { get; set; }
                public string Value { get; set; }
                public bool Enabled { get; set; }
            }
        }

        public ColorsPage(Container container) : base(container, new JavascriptMethods())
        {
            // Html reads OptionsPageHtml, so it must be set before the page is shown.
            this.OptionsPageHtml = new ColorsPageHtml(this);
        }

        /// <summary>
        /// Calls SetColorScheme directly, which skips the unchanged-name check, so each activation
        /// resends the colors and rebuilds the preview before the base activation runs.
        /// </summary>
        public override void OnActivate()
        {
            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);

            base.OnActivate();
        }
    }
}
