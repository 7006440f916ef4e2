/*
 * Runs the colors step of a mobile design system wizard, reading and changing the shared options
 * held in MobileDSCContainer.Result. Page script calls the nested JavascriptMethods class under
 * the "colors" namespace. When a scheme is picked, its colors are copied into the selection, sent
 * back to the script as JSON through a "colorSchemeChanged" event, and the preview HTML is
 * rebuilt. Editing one color updates the matching selected entry and rebuilds the preview.
 * Activating the page pushes the current scheme to the script through the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Services;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Artech.Architecture.UI.Framework.Services;
using Newtonsoft.Json;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;

namespace Jalnora.SELDAZO.Packages.Common.UI.MobileDesignSystemConfiguration
{  
	public class ColorsPage: Page
	{
        public MobileDSCOptions Result
        {
            get
            {
                return MobileDSCContainer.Result;
            }
        }

        public string ThemeName
        {
            get{
                return this.Result.ThemeName;
            }
        }

        public ColorsPage(Container container): base(container, new JavascriptMethods())
		{
            this.OptionsPageHtml = new ColorsPageHtml(this);
        }

		public override string Description {
			get{
				return "Colors";
			}
        }
        public override string Html
        {
            get
            {
                return this.OptionsPageHtml.Html;
            }
        }

        /// <summary>
        /// Sends the stored scheme to the script on every activation, so the page reflects the
        /// options even if they changed elsewhere; this also rebuilds the preview.
        /// </summary>
        public override void OnActivate()
        {
            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(this.Result.ColorSchemeName);
            base.OnActivate();
        }

        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            private ColorsPage ColorsPage;

            public string JsNamespace
            {
                get
                {
                    return "colors";
                }
            }

            /// <summary>
            /// Each callback below goes through this reference, so it must be set before any
            /// callback runs, and only to a ColorsPage, or the cast throws.
            /// </summary>
            public WebPage Parent { set { ColorsPage = (ColorsPage)value; } }

            public void ColorSchemeClicked(string colorSchemeName)
            {
                this.SelectColorScheme(colorSchemeName);
            }

            public void ColorItemClicked(string colorName)
            {
            }

            public void ColorItemChanged(string colorName, string value)
            {
                // An unknown color name changes nothing, but the preview is still rebuilt.
                var colorValue = this.ColorsPage.Result.SelectedColors.FirstOrDefault(c => c.Name == colorName);
                if (colorValue != null)
                {
                    colorValue.Value = value;
                }
                this.UpdatePreview();
            }

            public void SelectColorScheme(string colorSchemeName)
            {
                // Choosing the current scheme again, or a name the theme's schemes do not contain,
                // returns without raising an event or rebuilding the preview.
                if (this.ColorsPage.Result.ColorSchemeName == colorSchemeName)
                    return;
                if (MobileDSCController.GetColorSchemes(this.ColorsPage.ThemeName).Find(x => x.Name == colorSchemeName) == null)
                    return;
                // The new scheme's colors replace the selection before SetColorScheme reads it.
                this.ColorsPage.Result.ColorSchemeName = colorSchemeName;
                this.ColorsPage.Result.SetColorsFromScheme();
                this.SetColorScheme(colorSchemeName);
            }

            public void SetColorScheme(string colorSchemeName)
            {
                // Set here as well because OnActivate calls this method directly, without going
                // through SelectColorScheme.
                this.ColorsPage.Result.ColorSchemeName = colorSchemeName;

                // The list follows the theme's colors, not the scheme's. For theme colors A and B,
                // the JSON is one entry each, carrying the scheme name as Id.
                ColorScheme colorScheme = new ColorScheme
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(MobileDSCController.GetThemeColors(this.ColorsPage.ThemeName).Select(x => new ColorValue
                    {
                        Id = x.Name,
                        Value = string.Empty,
                        Enabled = false
                    }))
                };

                foreach (var item in colorScheme.Colors)
                {
                    // Every theme color needs a same-named entry in SelectedColors, since Value is
                    // read from the match without a null check.
                    item.Value = this.ColorsPage.Result.SelectedColors.FirstOrDefault(x => x.Name == item.Id).Value;
                    item.Enabled = true;
                }

                String colorSchemeJson = JsonConvert.SerializeObject(colorScheme);

                this.ColorsPage.RaiseEvent("colorSchemeChanged", colorSchemeJson);
                this.UpdatePreview();
            }

            public void UpdatePreview()
            {
                // Renders the preview from the whole options object and the current model, so
                // changes made on other pages show up too.
                this.ColorsPage.SetHtml(MobileDSCController.GetPreview(this.ColorsPage.MobileDSCContainer.Result, UIServices.KB.CurrentModel), this.ColorsPage.PreviewFrame);
            }

            public JavascriptMethods()
            {
            }

            /// <summary>
            /// Newtonsoft serializes these property names as the JSON keys the page script
            /// receives.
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
    }
}
