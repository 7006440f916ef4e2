/*
 * Runs the wizard page where the user picks a color scheme and variant, edits single colors and
 * watches a live preview. ColorsPage gets its HTML from a ColorsPageHtml it builds. On activation
 * it sets up the shared preview provider from the selected web layout set and then pushes the
 * current scheme to the page. The nested JavascriptMethods class handles calls from the page's
 * script. Each call updates the shared State in Result, raises a "colorSchemeChanged" or "reset"
 * event carrying the data, and then re-renders the preview frame.
 */
namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using System.Collections.Generic;
    using System.Linq;
    using LanviRa.Utils;
    using LanviRa.Utils.DesignSystemCfg;
    using LanviRa.Utils.DesignSystemOptions;
    using LanviRa.Utils.Preview;
    using LanviRa.Utils.Threading;
    using LanviRa.Utils.UI.Controls;
    using LanviRa.Utils.UI.HtmlWizard;
    using Newtonsoft.Json;
    using PageBase = LanviRa.Utils.UI.HtmlWizard.Page;

    public class ColorsPage : PageBase
    {
        public override string Description => "Colors";

        /// <summary>
        /// Delegates to the ColorsPageHtml built in the constructor, so Html is available only
        /// after construction has finished.
        /// </summary>
        public override string Html => this.OptionsPageHtml.Html;

        private ColorsPageHtml OptionsPageHtml { get; }

        #region Control

        public ColorsPage(State result)
            : base(result, new JavascriptMethods())
        {
            // Created after the base constructor has run, and handed this page so it can build
            // markup from the same page.
            this.OptionsPageHtml = new ColorsPageHtml(this);
        }

        /// <summary>
        /// Order matters here: the master page is checked first, and the preview provider gets its
        /// content, variant and samples before SetColorScheme renders the preview, so that render
        /// uses the new settings. base.OnActivate runs last.
        /// </summary>
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(this.Result);

            // The cast requires SelectedWebLayoutSet to be a WebLayoutSet. When
            // NonGridSampleLayout is null, the null-conditional calls leave the placeholder object
            // and both sample components null.
            WebLayoutSet webLayoutSet = (WebLayoutSet)this.Result.SelectedWebLayoutSet;

            ((LanviRaPreviewProvider)this.Result.PreviewProvider).ObjectInContentPlaceHolder = webLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);

            ((LanviRaPreviewProvider)this.Result.PreviewProvider).ColorVariant = this.Result.SelectedColorVariant;

            ((LanviRaPreviewProvider)this.Result.PreviewProvider).ClearSampleComponents();

            ((LanviRaPreviewProvider)this.Result.PreviewProvider).AddSampleComponent(
                "General",
                ((WebLayoutSet)this.Result.SelectedWebLayoutSet).NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));

            ((LanviRaPreviewProvider)this.Result.PreviewProvider).AddSampleComponent(
                "SubWW",
                ((WebLayoutSet)this.Result.SelectedWebLayoutSet).NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));

            ((JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(this.Result.SelectedColorScheme);

            base.OnActivate();
        }

        #endregion

        /// <summary>
        /// Handlers that page script calls under the "colors" namespace. Every member reads and
        /// writes the wizard State through the owning ColorsPage.
        /// </summary>
        private class JavascriptMethods : WebPage.IJavascriptMethods
        {
            public string JsNamespace => "colors";

            public WebPage Parent
            {
                // This setter is the only way the ColorsPage field is assigned, so it must be set
                // before any handler runs. The cast throws if the parent is not a ColorsPage.
                set { this.ColorsPage = (ColorsPage)value; }
            }

            private ColorsPage ColorsPage;

            /// <summary>
            /// Clicking the scheme that is already selected does nothing. Any other scheme is
            /// selected while the current variant is kept.
            /// </summary>
            public void ColorSchemeClicked(string colorSchemeName)
            {
                if (this.ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                {
                    return;
                }

                this.SelectColorScheme(colorSchemeName, this.ColorsPage.Result.SelectedColorVariant);
            }

            /// <summary>
            /// Mirrors ColorSchemeClicked: the scheme stays the same and only the variant changes,
            /// and clicking the current variant is ignored.
            /// </summary>
            public void ColorVariantClicked(string colorVariant)
            {
                if (this.ColorsPage.Result.SelectedColorVariant == colorVariant)
                {
                    return;
                }

                this.SelectColorScheme(this.ColorsPage.Result.SelectedColorScheme, colorVariant);
            }

            /// <summary>
            /// Unknown color names are ignored. The incoming value is converted with RgbToHex
            /// before it is compared and stored, so both sides are compared in the same form.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap map = this.ColorsPage.Result.GetColorMap(colorName);
                if (map == null)
                {
                    return;
                }

                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

                if (((HtmlColorMap.ColorState)map.GetColorState(this.ColorsPage.Result.SelectedColorVariant)).SelectedHtmlColor == value)
                {
                    return;
                }

                // If SetColorMap returns false, only the preview is refreshed and no scheme event
                // is raised. If it returns true, the full color list is sent again before the
                // refresh.
                if (!this.ColorsPage.Result.SetColorMap(map, this.ColorsPage.Result.SelectedColorVariant, value))
                {
                    this.UpdatePreview();

                    return;
                }

                this.ChangeColorSchemeColors(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant);

                this.UpdatePreview();
            }

            /// <summary>
            /// Returns early when the color is unknown or already at its default for the selected
            /// variant. Otherwise it writes the variant's DefaultHtmlColor back through
            /// SetColorMap.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap map = this.ColorsPage.Result.GetColorMap(colorName);
                if (map == null)
                {
                    return;
                }

                if (((HtmlColorMap.ColorState)map.GetColorState(this.ColorsPage.Result.SelectedColorVariant)).IsDefaultColor)
                {
                    return;
                }

                string defaultHtmlColor = ((HtmlColorMap.ColorState)map.GetColorState(this.ColorsPage.Result.SelectedColorVariant)).DefaultHtmlColor;

                if (!this.ColorsPage.Result.SetColorMap(map, this.ColorsPage.Result.SelectedColorVariant, defaultHtmlColor))
                {
                    // When SetColorMap returns false, the page is told to reset this one color by
                    // name, in place of resending the whole color list.
                    this.ColorsPage.RaiseEvent("reset", new object[] { colorName });
                    this.UpdatePreview();

                    return;
                }

                this.ChangeColorSchemeColors(this.ColorsPage.Result.SelectedColorScheme, this.ColorsPage.Result.SelectedColorVariant);

                this.UpdatePreview();
            }

            /// <summary>
            /// Silently ignores a scheme name that is not in ActualColorSchemes or a variant that
            /// ColorVariant rejects. Color defaults are recomputed only when State reports that the
            /// result is not the current color scheme.
            /// </summary>
            private void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
                if (this.ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                {
                    return;
                }

                if (!DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
                {
                    return;
                }

                this.ChangeColorScheme(colorSchemeName, colorVariant);

                if (!this.ColorsPage.Result.IsCurrentColorScheme)
                {
                    this.ColorsPage.Result.UpdateColorDefaults();
                }

                this.UpdatePreview();
            }

            /// <summary>
            /// Skips the validation in SelectColorScheme and always renders the preview. OnActivate
            /// uses it to resend the stored scheme.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                this.ChangeColorScheme(colorSchemeName, this.ColorsPage.Result.SelectedColorVariant);
                this.UpdatePreview();
            }

            /// <summary>
            /// Stores the scheme and variant in State and keeps the preview provider's variant in
            /// step before the colors are sent to the page.
            /// </summary>
            private void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
                this.ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                this.ColorsPage.Result.SelectedColorVariant = colorVariant;

                ((LanviRaPreviewProvider)this.ColorsPage.Result.PreviewProvider).ColorVariant = this.ColorsPage.Result.SelectedColorVariant;

                this.ChangeColorSchemeColors(colorSchemeName, colorVariant);
            }

            /// <summary>
            /// Builds one entry for each visible theme color, starting as an empty, disabled value.
            /// An entry is filled in and enabled only when a color state is found. For example, a
            /// visible color with no color map is sent as Value "" with Enabled false.
            /// </summary>
            private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
                ColorsPage.JavascriptMethods.ColorScheme scheme;

                scheme = new ColorScheme
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(from y in this.ColorsPage.Result.DscTheme.ActualColors where y.Visible select new ColorValue { Id = y.Name, Value = string.Empty, Enabled = false }),
                };

                LanviRa.Utils.ColorScheme colorScheme = this.ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

                foreach (ColorValue colorValue in scheme.Colors)
                {
                    HtmlColorMap map = this.ColorsPage.Result.GetColorMap(colorValue.Id);

                    if (map == null)
                    {
                        continue;
                    }

                    HtmlColorMap.ColorState state = (HtmlColorMap.ColorState)map.GetColorState(variantName);

                    // If the map has no state for this variant, a state is built from the scheme's
                    // own variant color. When there is no scheme, or it has no such color, the
                    // entry stays disabled.
                    if (state == null)
                    {
                        SchemeColor.ColorVariant color = null;

                        if (colorScheme != null)
                        {
                            color = colorScheme.GetSchemeColorVariant(map.Name, variantName);
                        }

                        if (color == null)
                        {
                            continue;
                        }

                        state = new HtmlColorMap.ColorState(color, colorValue.Id);
                    }

                    colorValue.Value = state.SelectedHtmlColor;
                    colorValue.DefaultValue = state.DefaultHtmlColor;
                    colorValue.Enabled = true;
                }

                // The event argument is the payload serialized to a JSON string. Its keys follow
                // the property names of ColorScheme and ColorValue.
                this.ColorsPage.RaiseEvent("colorSchemeChanged", JsonConvert.SerializeObject(scheme));
            }

            /// <summary>
            /// The flag blocks nested refreshes while a render is running. The wait markup is shown
            /// in the preview frame before the preview HTML is generated, and is replaced once that
            /// HTML is ready.
            /// </summary>
            private void UpdatePreview()
            {
                if (this.updatingPreview.Value)
                {
                    return;
                }

                this.updatingPreview.Value = true;

                this.ColorsPage.SetWaitHtml(this.ColorsPage.PreviewFrame);

                string previewHtml = Helpers.GetPreviewHtml(this.ColorsPage.Result);

                this.ColorsPage.SetHtml(previewHtml, this.ColorsPage.PreviewFrame);
                this.updatingPreview.Value = false;
            }

            private SafeFlag updatingPreview = new SafeFlag(false);

            /// <summary>
            /// Data object serialized for the "colorSchemeChanged" event: the scheme name plus its
            /// visible colors.
            /// </summary>
            private class ColorScheme
            {
                public string Id { get; set; }

                public List<ColorValue> Colors { get; set; }
            }

            /// <summary>
            /// One color entry. Value is the selected color and DefaultValue the default; Enabled
            /// tells whether a color state was found.
            /// </summary>
            private class ColorValue
            {
                public string Id { get; set; }

                public string Value { get; set; }

                public string DefaultValue { get; set; }

                public bool Enabled { get; set; }
            }
        }
    }
}
