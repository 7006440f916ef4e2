/*
 * Runs the colors step of an HTML wizard. The browser page calls handlers in the "colors"
 * JavaScript namespace when the user picks a color scheme or variant, edits one color or resets
 * one color, and each handler updates the wizard state shared through Result. After a change, the
 * visible theme colors for the selected scheme and variant are sent to the page as JSON in a
 * "colorSchemeChanged" event. The preview frame is then rebuilt from the same state. On activation
 * the page sets up the preview provider's sample components and then pushes the stored scheme to
 * the page.
 */
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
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
        /// <summary>
        /// Every handler reads and writes ColorsPage.Result, so Parent must be assigned before the
        /// script calls anything. The setter casts, so a WebPage of any other type throws
        /// InvalidCastException.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
        class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// JsonConvert serializes this type and ColorValue into the event payload, so their
            /// property names form the JSON shape the page script receives.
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
                public string DefaultValue { get; set; }
                /// <summary>
                /// This stays false, and Value stays empty, for a visible color that has no color
                /// map or no data for the variant.
                /// </summary>
                public bool Enabled { get; set; }
            }

            ColorsPage ColorsPage;
            /// <summary>
            /// Blocks re-entry into UpdatePreview while a preview is being rendered.
            /// </summary>
            SafeFlag updatingPreview;

            public string JsNamespace => "colors";
            public WebPage Parent { get => ColorsPage; set => ColorsPage = (ColorsPage)value; }

            /// <summary>
            /// Clicking the scheme that is already selected does nothing, so no redundant event or
            /// preview rebuild happens. The current variant is kept.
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
            /// Unknown color names are ignored. The incoming RGB value is converted to hex first,
            /// because the stored SelectedHtmlColor is compared as hex. The whole scheme is re-sent
            /// only when SetColorMap returns true, but the preview is rebuilt in either case.
            /// </summary>
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap colorMap = (HtmlColorMap)ColorsPage.Result.GetColorMap(colorName);

                if (colorMap == null)
                    return;

                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);

                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
                    return;

                if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);

                UpdatePreview();
            }
            /// <summary>
            /// Colors already at their default are skipped. When SetColorMap returns false, only a
            /// "reset" event naming the color is raised, not a full scheme refresh.
            /// </summary>
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorMap = (HtmlColorMap)ColorsPage.Result.GetColorMap(colorName);

                if (colorMap == null)
                    return;

                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
                    return;

                if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
                else
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });

                UpdatePreview();
            }

            /// <summary>
            /// Unknown scheme names and invalid variants are ignored without raising any event.
            /// After switching, defaults are recomputed when Result reports that the selection is
            /// not the current scheme.
            /// </summary>
            void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
                if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                    return;

                if (!DesignSystemOptions.Definitions.ColorVariant.IsValidColorVariant(colorVariant))
                    return;

                ChangeColorScheme(colorSchemeName, colorVariant);

                if (!ColorsPage.Result.IsCurrentColorScheme)
                    ColorsPage.Result.UpdateColorDefaults();

                UpdatePreview();
            }

            /// <summary>
            /// Unlike SelectColorScheme, this skips validation and default recomputation.
            /// OnActivate uses it to replay the stored selection.
            /// </summary>
            public void SetColorScheme(string colorSchemeName)
            {
                ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
                UpdatePreview();
            }
            /// <summary>
            /// Stores the selection first and syncs the preview provider's variant before building
            /// the payload, so the event and the later preview use the same variant.
            /// </summary>
            void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;

                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ChangeColorSchemeColors(colorSchemeName, colorVariant);
            }
            /// <summary>
            /// Starts with every visible theme color empty and disabled, then fills in whatever the
            /// state or the theme can supply. For example, with three visible colors where one has
            /// no color map, the JSON holds three entries and that one stays Value "" and Enabled
            /// false.
            /// </summary>
            void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
                var colorScheme = new ColorScheme
                {
                    Id = colorSchemeName,
                    Colors = new List<ColorValue>(ColorsPage.Result.DscTheme.ActualColors.Where(y => y.Visible).Select(x => new ColorValue
                    {
                        Id = x.Name,
                        Value = string.Empty,
                        Enabled = false
                    }))
                };

                LanviRa.Utils.ColorScheme themeColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);

                foreach (ColorValue colorValue in colorScheme.Colors)
                {
                    HtmlColorMap colorMap = (HtmlColorMap)ColorsPage.Result.GetColorMap(colorValue.Id);

                    if (colorMap == null)
                        continue;

                    // A null state means the color map holds nothing for this variant, so the
                    // theme scheme's definition is used instead.
                    HtmlColorMap.ColorState colorState = colorMap.GetColorState(variantName);

                    if (colorState == null)
                    {
                        // If the scheme name is not found in the theme, themeColorScheme is null
                        // and the null-conditional call yields null, so the color is skipped.
                        SchemeColor.ColorVariant colorVariant = themeColorScheme?.GetSchemeColorVariant(colorMap.Name, variantName);

                        if (colorVariant == null)
                            continue;

                        // This ColorState only supplies values for the payload and is not stored
                        // in the color map.
                        colorState = new HtmlColorMap.ColorState(colorVariant, colorValue.Id);
                    }

                    colorValue.Value = colorState.SelectedHtmlColor;
                    colorValue.DefaultValue = colorState.DefaultHtmlColor;
                    colorValue.Enabled = true;
                }

                string jsonResult = JsonConvert.SerializeObject(colorScheme);
                ColorsPage.RaiseEvent("colorSchemeChanged", jsonResult);
            }

            /// <summary>
            /// Shows the wait HTML before the possibly slow preview generation, then replaces the
            /// frame with the result.
            /// </summary>
            void UpdatePreview()
            {
                if (updatingPreview.Value)
                    return;

                updatingPreview.Value = true;
                ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                string html = Helpers.GetPreviewHtml(ColorsPage.Result);

                ColorsPage.SetHtml(html, ColorsPage.PreviewFrame);

                updatingPreview.Value = false;
            }

            #region Constructor
            public JavascriptMethods()
            {
                updatingPreview = new SafeFlag(false);
            }
            #endregion
        }

        #region Constructor
        /// <summary>
        /// The handler object is created here and handed to the base page. OptionsPageHtml is set
        /// right after, and the Html getter depends on it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColorsPage(State result) : base(result, new JavascriptMethods())
        {
            OptionsPageHtml = new ColorsPageHtml(this);
        }
        #endregion
        #region Page
        public override string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return "Colors"; }
        }
        public override string Html
        {
            // The cast relies on the constructor having assigned a ColorsPageHtml.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ((ColorsPageHtml)OptionsPageHtml).Html; }
        }

        /// <summary>
        /// The preview content comes from the non-grid sample layout. With no such layout, the
        /// null-conditional calls pass null. Samples are cleared before "General" and "SubWW" are
        /// added, so repeated activations do not pile up components.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout?.Get(LanviRa.Utils.Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;

            Result.PreviewProvider.ClearSampleComponents();

            Result.PreviewProvider.AddSampleComponent("General",
                Result
                    .SelectedWebLayoutSet
                    .NonGridSampleLayout?
                    .FormComponentSample(LanviRa.Utils.Context.Model));

            Result.PreviewProvider.AddSampleComponent("SubWW",
                Result
                    .SelectedWebLayoutSet
                    .NonGridSampleLayout?
                    .GridComponentSample(LanviRa.Utils.Context.Model));

            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme((Result.SelectedColorScheme));

            // The base activation runs last, after the page has received the scheme colors and a
            // rendered preview.
            base.OnActivate();
        }

        #endregion
    }
}
