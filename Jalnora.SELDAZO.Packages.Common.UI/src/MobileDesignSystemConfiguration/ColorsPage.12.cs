/*
 * Drives a wizard page where the user picks a mobile color scheme and edits colors. A JavaScript
 * bridge under the "colors" namespace receives browser clicks and edits, writes them into the
 * Result options and sends the browser a "colorSchemeChanged" event. Each change then re-renders
 * the preview frame. Result is read through MobileDSCContainer on every access, so all edits land
 * in that container's options.
 */
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Newtonsoft.Json;
using Jalnora.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{
    public partial class ColorsPage : Page
    {
        public MobileDSCOptions Result
        {
            get { return MobileDSCContainer.Result; }
        }
        public string ThemeName
        {
            get { return Result.ThemeName; }
        }

        public ColorsPage(Container container) : base(container, new JavascriptMethods())
        {
            OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description => "Colors";

        /// <summary>
        /// Replays the stored scheme before base activation so the browser and preview match
        /// Result. It calls SetColorScheme directly, because SelectColorScheme would skip a scheme
        /// that is already selected.
        /// </summary>
        public override void OnActivate()
        {
            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.ColorSchemeName);
            base.OnActivate();
        }

        public override string Html
        {
            get { return OptionsPageHtml.Html; }
        }

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public ColorsPage ColorsPage;

            public string JsNamespace
            {
                get { return "colors"; }
            }

            /// <summary>
            /// The page attaches itself through this setter, and every handler below dereferences
            /// ColorsPage. A parent that is not a ColorsPage makes the cast throw.
            /// </summary>
            public WebPage Parent
            {
                set
                {
                    ColorsPage = (ColorsPage)value;
                }
            }
            public void ColorSchemeClicked(string colorSchemeName)
            {
                SelectColorScheme(colorSchemeName);
            }

            private class ColorScheme
            {
                public string Id { get; set; }

                public List<ColorValue> Colors { get; set; }
            }

            private class ColorValue
            {
                public string Id { get; set; }
                public string Value { get; set; }
                public bool Enabled { get; set; }
            }

            public void ColorItemClicked(string colorName)
            {
            }

            /// <summary>
            /// An unknown color name changes nothing, but the preview is still rebuilt.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                var item = ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
                if (item != null)
                    item.Value = value;

                UpdatePreview();
            }

            /// <summary>
            /// Selecting the current scheme, or a name not listed for the theme, returns early, so
            /// no event fires and the preview is not redrawn.
            /// </summary>
            public void SelectColorScheme(string colorSchemeName)
            {
                if (ColorsPage.Result.ColorSchemeName == colorSchemeName)
                    return;

                if (MobileDSCController.GetColorSchemes(ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null)
                    return;

                SetColorScheme(colorSchemeName);
            }


            public void SetColorScheme(string colorSchemeName)
            {
                ColorsPage.Result.ColorSchemeName = colorSchemeName;
                // Builds one entry per theme color, so a theme with three colors always yields
                // three entries.
                var colorScheme = new ColorScheme()
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(
                        MobileDSCController.GetThemeColors(ColorsPage.ThemeName)
                            .Select(x => new ColorValue()
                            {
                                Id = x.Name,
                                Value = string.Empty,
                                Enabled = false
                            })
                    )
                };

                // Values are taken from Result.SelectedColors by matching name, and every entry
                // ends up enabled.
                foreach (var item in colorScheme.Colors)
                {
                    item.Value = ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
                    item.Enabled = true;
                }

                // Produces JSON shaped like
                // {"Id":scheme,"Colors":[{"Id":..,"Value":..,"Enabled":true}]} for the client
                // handler.
                var JSONString = JsonConvert.SerializeObject(colorScheme);
                ColorsPage.RaiseEvent("colorSchemeChanged", JSONString);

                UpdatePreview();
            }


            public void UpdatePreview()
            {
                // Renders from the whole Result and the current model into PreviewFrame.
                ColorsPage.SetHtml(MobileDSCController.GetPreview(ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), ColorsPage.PreviewFrame);
            }
        }
    }
}
