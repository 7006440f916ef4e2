/*
 * Drives a wizard page where the user picks a color scheme and a color variant, edits single
 * colors, and sees the result in a preview frame. Browser callbacks go to the nested
 * JavascriptMethods class, whose methods are grouped under the "colors" script namespace. Each
 * callback updates the shared wizard State held in Result. It then sends the visible colors back
 * to the browser as JSON through a "colorSchemeChanged" event and renders the preview again.
 * OnActivate prepares the preview provider before it pushes the current scheme, so the first
 * render already uses the new layout and variant.
 */
using LanviRa.Utils;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public class ColorsPage : Page
    {
        public ColorsPage(State result) : base(result, new JavascriptMethods())
        {
            // Built after the base constructor has run, so the HTML generator receives a fully
            // set-up page.
            OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description => "Colors";
        public override string Html => OptionsPageHtml.Html;

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result as State);

            // The preview uses the non-grid sample layout and follows the currently selected
            // variant.
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
            // Clearing before re-adding keeps repeated activations of the page from piling up
            // sample components.
            Result.PreviewProvider.ClearSampleComponents();

            // The null-conditional calls pass null as the sample when the layout has no non-grid
            // sample.
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

            // Base activation runs last, after the preview state and scheme colors are in place.
            base.OnActivate();
        }

        class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Filled in only through the Parent setter. Every callback dereferences it, so Parent
            /// must be assigned before any script call arrives.
            /// </summary>
            ColorsPage ColorsPage;

            public JavascriptMethods() : base()
            {
                this.updatingPreview = new SafeFlag(false);
            }

            public string JsNamespace => "colors";

            public WebPage Parent
            {
                set { this.ColorsPage = (ColorsPage)value; }
            }

            /// <summary>
            /// Clicking the scheme that is already selected does nothing, which avoids a needless
            /// re-render. Any other scheme keeps the current variant.
            /// </summary>
            public void ColorSchemeClicked(string colorSchemeName)
            {
                if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                    return;

                SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
            }

            public void ColorVariantClicked(string colorVariant)
            {
                if (ColorsPage.Result.SelectedColorVariant == colorVariant)
                    return;

                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
            }

            /// <summary>
            /// The incoming value goes through RgbToHex before it is compared with the stored hex
            /// color, so an unchanged color returns early. When SetColorMap returns false, only the
            /// preview is refreshed and the scheme colors are not sent again.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
                if (colorMap == null)
                    return;

                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
                    return;

                if (!ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
                {
                    UpdatePreview();
                    return;
                }

                ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
                UpdatePreview();
            }

            /// <summary>
            /// Restores the variant's default color. A color that is already at its default is
            /// ignored. When SetColorMap returns false, the browser gets a "reset" event carrying
            /// the color name instead of a full scheme update.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);

                if (colorMap == null)
                    return;

                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
                    return;

                if (!ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
                {
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });
                    UpdatePreview();
                    return;
                }

                ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

                UpdatePreview();
            }

            /// <summary>
            /// Unknown scheme names and invalid variants are dropped silently, so script input
            /// cannot select a scheme the theme does not list.
            /// </summary>
            private void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
                if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                    return;

                if (!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
                    return;

                ChangeColorScheme(colorSchemeName, colorVariant);

                // Color defaults are recomputed only when the selection differs from the current
                // color scheme.
                if (!ColorsPage.Result.IsCurrentColorScheme)
                    ColorsPage.Result.UpdateColorDefaults();

                UpdatePreview();
            }

            /// <summary>
            /// Called from OnActivate with the stored scheme name. Unlike SelectColorScheme it
            /// skips validation and always re-renders.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
                UpdatePreview();
            }

            private void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;

                // Keeps the preview provider's variant in step with Result, so the next preview
                // render uses the new variant.
                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ChangeColorSchemeColors(colorSchemeName, colorVariant);
            }

            /// <summary>
            /// Builds one payload entry for each visible theme color, starting empty and disabled.
            /// An entry with a color map takes its value and default from that map's state for the
            /// variant. If the map has no such state, it falls back to the scheme's own color
            /// variant. Example: with three visible colors where one has no map, the JSON holds
            /// three entries and that one stays Enabled false with Value "".
            /// </summary>
            private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
                ColorScheme scheme = new ColorScheme()
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors
                    .Where(y => y.Visible)
                    .Select(x => new ColorValue { Id = x.Name, Value = string.Empty, Enabled = false }))
                };

                LanviRa.Utils.ColorScheme colorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
                foreach (ColorValue color in scheme.Colors)
                {
                    HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(color.Id);
                    if (colorMap != null)
                    {
                        HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);
                        if (colorState == null)
                        {
                            SchemeColor.ColorVariant schemeColor = null;
                            if (colorScheme != null)
                                schemeColor = colorScheme.GetSchemeColorVariant(colorMap.Name, variantName);
                            if (schemeColor == null)
                                continue;

                            // This state is built only to fill the payload and is not stored back
                            // into the color map.
                            colorState = new HtmlColorMap.ColorState(schemeColor, color.Id);
                        }

                        color.Value = colorState.SelectedHtmlColor;
                        color.DefaultValue = colorState.DefaultHtmlColor;
                        color.Enabled = true;
                    }
                }

                // Default Newtonsoft settings keep the property names as declared, and an unset
                // DefaultValue is written as null.
                string schemeJson = JsonConvert.SerializeObject(scheme);

                ColorsPage.RaiseEvent("colorSchemeChanged", schemeJson);
            }

            SafeFlag updatingPreview;
            /// <summary>
            /// The flag stops nested re-renders. A wait placeholder is shown in the preview frame
            /// until the generated HTML replaces it.
            /// </summary>
            private void UpdatePreview()
            {
                if (this.updatingPreview.Value)
                    return;

                this.updatingPreview.Value = true;
                ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                string html = Helpers.GetPreviewHtml(ColorsPage.Result);
                ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);
                this.updatingPreview.Value = false;
            }
            /// <summary>
            /// Private payload shape for the browser. It is kept separate from
            /// LanviRa.Utils.ColorScheme, which is why that type is fully qualified in
            /// ChangeColorSchemeColors.
            /// </summary>
            private class ColorScheme
            {
                public ColorScheme() { }

                public string Id { get; set; }
                public List<ColorValue> Colors { get; set; }
            }
            private class ColorValue
            {
                public ColorValue() { }

                public string Id { get; set; }
                public string Value { get; set; }
                public string DefaultValue { get; set; }
                public bool Enabled { get; set; }
            }
        }
    }
}
