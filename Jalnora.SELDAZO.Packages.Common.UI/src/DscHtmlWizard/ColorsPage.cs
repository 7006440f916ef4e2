/*
 * Backs the Colors step of the HTML wizard, where the user picks a color scheme, a color variant
 * and a base color and edits single colors. Page script calls the nested JavascriptMethods
 * handlers under the "colors" namespace. The handlers write the choice into the shared Result
 * state and send the scheme's resolved colors back to the page as JSON through RaiseEvent. Most of
 * them also rebuild the preview HTML. OnActivate prepares the preview provider and then pushes the
 * current scheme, so the page opens with the stored selection.
 */
using static LanviRa.Utils.Threading;
using static LanviRa.Utils.DesignSystemOptions;
using LanviRa.KBUtilities.DesignSystemConfiguration;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Helpers = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    /// <summary>
    /// Wizard page whose state lives in the Result it receives, and whose script bridge is a
    /// JavascriptMethods instance created in the constructor.
    /// </summary>
    public class ColorsPage : Page
    {
        /// <summary>
        /// Builds the page markup and is given this page, so the markup generator can read page
        /// data.
        /// </summary>
        private readonly ColorsPageHtml OptionsPageHtml;

        public ColorsPage(State result)
            : base(result, new JavascriptMethods())
        {
            OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description
        {
            get
            {
                return "Colors";
            }
        }

        public override string SelectedIconName
        {
            get
            {
                return "Colors_Selected.svg";
            }
        }

        public override string UnselectedIconName
        {
            get
            {
                return "Colors_Normal.svg";
            }
        }

        public override string Html
        {
            get
            {
                return OptionsPageHtml.Html;
            }
        }

        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);

            // The null-conditional calls mean that a layout set with no NonGridSampleLayout leaves
            // the placeholder object and both sample components null instead of throwing.
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;

            // Clearing first means samples registered on an earlier activation are not kept beside
            // the two added below.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));


            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);
            // Runs after the preview provider and the color scheme have been set, so base
            // activation works with the current colors.
            base.OnActivate();
        }

        public string GetBaseColorSampleColor(string baseColor)
        {
            // Always reads the Light variant of the K2BT_Accent map, whatever variant is selected,
            // so a base color's sample swatch looks the same in every variant.
            return Result.GetColorMap("K2BT_Accent").GetColorState(Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
        }

        /// <summary>
        /// Its public members are the entry points that page script calls. All of them work through
        /// the ColorsPage back-reference.
        /// </summary>
        private class JavascriptMethods : IJavascriptMethods
        {
            /// <summary>
            /// Guards UpdatePreview so that a refresh requested while one is already running is
            /// dropped, not nested.
            /// </summary>
            private readonly SafeFlag updatingPreview = new SafeFlag(false);
            /// <summary>
            /// Set through Parent. Every handler dereferences it, so Parent must be assigned before
            /// any script call arrives.
            /// </summary>
            private ColorsPage ColorsPage;

            public string JsNamespace
            {
                get
                {
                    return "colors";
                }
            }

            public WebPage Parent
            {
                set
                {
                    // The cast throws InvalidCastException if any WebPage other than a ColorsPage
                    // is assigned.
                    ColorsPage = (ColorsPage)value;
                }
                get
                {
                    return ColorsPage;
                }
            }

            /// <summary>
            /// Clicking the scheme that is already selected does nothing. Otherwise the new scheme
            /// is applied with the current variant and base color kept.
            /// </summary>
            public void ColorSchemeClicked(string colorSchemeName)
            {
                if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                {
                    return;
                }
                SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
            }

            public void ColorVariantClicked(string colorVariant)
            {
                if (ColorsPage.Result.SelectedColorVariant == colorVariant)
                {
                    return;
                }
                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant, ColorsPage.Result.SelectedBaseColor);
            }

            public void BaseColorClicked(string baseColor)
            {
                if (ColorsPage.Result.SelectedBaseColor == baseColor)
                {
                    return;
                }
                // When base color selection is disabled, the clicked base color also becomes the
                // default, so the two stay equal.
                if (!ColorsPage.Result.EnableBaseColorSelection)
                {
                    ColorsPage.Result.DefaultBaseColor = baseColor;
                }
                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, baseColor);
            }

            /// <summary>
            /// Only records the default. No event is raised and the preview is not rebuilt, unlike
            /// the selection handlers.
            /// </summary>
            public void DefaultBaseColorClicked(string baseColor)
            {
                if (ColorsPage.Result.DefaultBaseColor == baseColor)
                {
                    return;
                }

                ColorsPage.Result.DefaultBaseColor = baseColor;
            }

            /// <summary>
            /// Like the base color default, this only stores the value, with no event or preview
            /// refresh.
            /// </summary>
            public void DefaultColorVariantClicked(string colorVariant)
            {
                if (ColorsPage.Result.DefaultColorVariant == colorVariant)
                {
                    return;
                }

                ColorsPage.Result.DefaultColorVariant = colorVariant;
            }

            /// <summary>
            /// Color names that have no map are ignored. The incoming value goes through RgbToHex
            /// before it is compared with the stored SelectedHtmlColor, so the comparison uses the
            /// same notation.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap colorItem = ColorsPage.Result.GetColorMap(colorName);
                if (colorItem == null)
                {
                    return;
                }

                value = value.RgbToHex();

                if (colorItem.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).SelectedHtmlColor == value)
                {
                    return;
                }

                // The whole scheme is sent back to the page only when SetColorMap returns true.
                // The preview is rebuilt in both cases.
                if (ColorsPage.Result.SetColorMap(colorItem, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value))
                {
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                }
                UpdatePreview();
            }

            /// <summary>
            /// Does nothing when the color already shows its default. Otherwise it writes
            /// DefaultHtmlColor back through SetColorMap.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorItem = ColorsPage.Result.GetColorMap(colorName);
                if (colorItem == null)
                {
                    return;
                }

                if (colorItem.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).IsDefaultColor)
                {
                    return;
                }

                if (ColorsPage.Result.SetColorMap(colorItem, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, colorItem.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).DefaultHtmlColor))
                {
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                }
                else
                {
                    // When SetColorMap returns false, the page gets a "reset" event naming just
                    // this color, not the full scheme payload.
                    ColorsPage.RaiseEvent("reset", colorName);
                }
                UpdatePreview();
            }

            /// <summary>
            /// An unknown scheme name, an invalid variant or an invalid base color makes the call
            /// return silently, before any state changes.
            /// </summary>
            private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                    return;

                if (!Definitions.ColorVariant.IsValidOptionValue(colorVariant))
                    return;

                if (!Definitions.BaseColor.IsValidOptionValue(baseColor))
                    return;

                ChangeColorScheme(colorSchemeName, colorVariant, baseColor);
                // Color defaults are recalculated only when Result reports that the selection is
                // not the current color scheme.
                if (!ColorsPage.Result.IsCurrentColorScheme)
                {
                    ColorsPage.Result.UpdateColorDefaults();
                }
                UpdatePreview();
            }

            /// <summary>
            /// Unlike SelectColorScheme, this does no validation and no defaults update. OnActivate
            /// calls it to push the stored selection to the page.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                UpdatePreview();
            }

            /// <summary>
            /// Writes the selection into Result first and then mirrors the variant and base color
            /// to the preview provider. The colors are sent only after that, so the preview state
            /// and the page payload agree.
            /// </summary>
            private void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;
                ColorsPage.Result.SelectedBaseColor = baseColor;
                
                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;

                ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
            }

            /// <summary>
            /// Builds one entry for each visible theme color. Each entry starts disabled with an
            /// empty value and is enabled only when a color state is found. For example, a visible
            /// color with no HtmlColorMap is sent as value "", enabled false and default null.
            /// </summary>
            private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
            {
                ColorScheme colorScheme = new ColorScheme()
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(
                                                ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(
                                                x => new ColorValue()
                                                {
                                                    Id = x.Name,
                                                    Value = string.Empty,
                                                    Enabled = false
                                                }
                           ))
                };

                LanviRa.Utils.ColorScheme theme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
                foreach (ColorValue color in colorScheme.Colors)
                {
                    HtmlColorMap item = ColorsPage.Result.GetColorMap(color.Id);
                    if (item == null)
                    {
                        continue;
                    }
                    
                    // A stored map state takes precedence. The theme's scheme definition is used
                    // only when the map has no state for this variant and base color.
                    HtmlColorMap.ColorState colorState = item.GetColorState(variantName, baseColor);
                    if (colorState == null)
                    {
                        // If the scheme name is unknown to the theme, theme is null, so themeColor
                        // is null and the entry stays disabled.
                        SchemeColor.ColorVersion themeColor = theme?.GetSchemeColorVariant(item.Name, variantName, baseColor);
                        if (themeColor == null)
                        {
                            continue;
                        }
                        colorState = new HtmlColorMap.ColorState(themeColor, color.Id);
                    }

                    color.Value = colorState.SelectedHtmlColor;
                    color.DefaultValue = colorState.DefaultHtmlColor;
                    color.Enabled = true;
                }

                // Serialized as {"id": scheme, "colors": [{"id","value","enabled","default"}]},
                // using the JsonProperty names below.
                string jsonColorScheme = JsonConvert.SerializeObject(colorScheme);
                ColorsPage.RaiseEvent("colorSchemeChanged", jsonColorScheme);
            }

            private void UpdatePreview()
            {
                // A request that arrives while a refresh is running returns at once. The flag is
                // cleared only after the new HTML has been set.
                if (updatingPreview.Value)
                {
                    return;
                }
                updatingPreview.Value = true;
                // The preview frame shows wait content while GetPreviewHtml builds the page from
                // the current Result.
                ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                string previewHtml = Helpers.GetPreviewHtml(ColorsPage.Result);
                ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);
                updatingPreview.Value = false;
            }

            /// <summary>
            /// Payload of the colorSchemeChanged event. The field names are fixed by the
            /// JsonProperty attributes the page script reads.
            /// </summary>
            private class ColorScheme
            {
                [JsonProperty("id")]
                public string Id;

                [JsonProperty("colors")]
                public List<ColorValue> Colors;
            }

            /// <summary>
            /// One color entry in the payload. Enabled tells the page whether Value and
            /// DefaultValue were resolved.
            /// </summary>
            private class ColorValue
            {
                [JsonProperty("id")]
                public string Id;

                [JsonProperty("value")]
                public string Value;

                [JsonProperty("enabled")]
                public bool Enabled;

                [JsonProperty("default")]
                public string DefaultValue;
            }
        }
    }
}
