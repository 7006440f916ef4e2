/*
 * Runs the colors step of an HTML wizard, where the user picks a color scheme, a color variant and
 * a base color and edits single colors, keeping the shared wizard State (Result) and a preview
 * frame in step. Script in the page calls the nested JavascriptMethods object under the "colors"
 * namespace. Its click handlers ignore repeated choices, check the new values and write them into
 * Result. They then send a JSON list of the visible colors back through the "colorSchemeChanged"
 * event and re-render the preview. OnActivate loads the sample layout and components into the
 * preview provider and pushes the stored scheme to the page.
 */
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    using LanviRa.KBUtilities.DesignSystemConfiguration;
    using LanviRa.Utils;
    using LanviRa.Utils.UI.HtmlWizard;
    using LanviRa.Utils.Preview;
    using LanviRa.Utils.UI.Controls;
    using LanviRa.Utils.Threading;
    
    /// <summary>
    /// Wizard page whose constructor gives the base class a fresh JavascriptMethods object as its
    /// script bridge, while its markup comes from a ColorsPageHtml built around this page.
    /// </summary>
    public class ColorsPage: Page
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ColorsPage(State result): base(result, new JavascriptMethods())
        {
            // Html reads OptionsPageHtml, so it is set here in the constructor and is never null
            // once the page exists.
            this.OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return "Colors";
            }
        }

        public override string SelectedIconName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return "Colors_Selected.svg";
            }
        }

        public override string UnselectedIconName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return "Colors_Normal.svg";
            }
        }

        public override string Html
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.OptionsPageHtml.Html;
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            // The preview is rebuilt from the selected layout set on each activation, so a layout
            // chosen on another wizard page shows up here.
            Helpers.CheckMasterPage(Result);
            Result.PreviewProvider.ObjectInContentPlaceHolder = Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(Context.Model);
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
            // Clearing first means each activation starts from an empty sample set before the
            // "General" and "SubWW" samples are added.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(Context.Model));
            ((JavascriptMethods)this.JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

            // The base activation runs last, after the preview provider and the page's color data
            // have been set up.
            base.OnActivate();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetBaseColorSampleColor(string baseColor)
        {
            // Always reads the Light variant of the "K2BT_Accent" map, whatever variant is
            // selected, so a base color's sample swatch does not change when the user switches
            // variants.
            return Result.GetColorMap("K2BT_Accent").GetColorState(LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariantDefinition.Light, baseColor).SelectedHtmlColor;
        }
        
        /// <summary>
        /// Bridge whose public methods are called from page script. The ColorsPage field stays null
        /// until Parent is set, and the setter casts, so any WebPage other than a ColorsPage throws
        /// InvalidCastException.
        /// </summary>
        private class JavascriptMethods: LanviRa.Utils.UI.Controls.WebPage.IJavascriptMethods
        {
            public string JsNamespace
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return "colors";
                }
            }

            public LanviRa.Utils.UI.Controls.WebPage Parent
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return this.ColorsPage;
                }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.ColorsPage = (ColorsPage) value;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ColorSchemeClicked(string colorSchemeName)
            {
                // Clicking the scheme already selected does nothing, which avoids resending every
                // color and re-rendering the preview.
                if(ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                {
                    return;
                }
                this.SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ColorVariantClicked(string colorVariant)
            {
                // Same early return as for schemes: the variant is only changed when it differs
                // from the current one.
                if(ColorsPage.Result.SelectedColorVariant == colorVariant)
                {
                    return;
                }
                this.SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant, ColorsPage.Result.SelectedBaseColor);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void BaseColorClicked(string baseColor)
            {
                if(ColorsPage.Result.SelectedBaseColor == baseColor)
                {
                    return;
                }
                // When base color selection is turned off, the clicked color also becomes
                // DefaultBaseColor, so the default keeps matching the color in use.
                if(!ColorsPage.Result.EnableBaseColorSelection)
                {
                    ColorsPage.Result.DefaultBaseColor = baseColor;
                }
                this.SelectColorScheme(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, baseColor);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void DefaultBaseColorClicked(string baseColor)
            {
                // Unlike the selection handlers, the default handlers only update Result; they
                // neither raise colorSchemeChanged nor refresh the preview.
                if(ColorsPage.Result.DefaultBaseColor == baseColor)
                {
                    return;
                }
                ColorsPage.Result.DefaultBaseColor = baseColor;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void DefaultColorVariantClicked(string colorVariant)
            {
                // Same as for the base color: a repeated default variant is ignored, and a new one
                // is only stored in Result.
                if(ColorsPage.Result.DefaultColorVariant == colorVariant)
                {
                    return;
                }
                ColorsPage.Result.DefaultColorVariant = colorVariant;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ColorItemChanged(string colorName, string value)
            {
                HtmlColorMap colorMap;
                // Names with no color map are ignored, so a stale or unknown name from the page
                // has no effect.
                colorMap = ColorsPage.Result.GetColorMap(colorName);
                if(colorMap == null)
                {
                    return;
                }
                // The incoming value is converted with RgbToHex before the comparison, so it is
                // checked in the same form as SelectedHtmlColor.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if(colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).SelectedHtmlColor == value)
                {
                    return;
                }
                // SetColorMap's result decides whether the whole scheme is sent to the page again;
                // the preview is refreshed either way.
                if(ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, value))
                {
                    this.ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                }
                this.UpdatePreview();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorMap;
                colorMap = ColorsPage.Result.GetColorMap(colorName);
                if(colorMap == null)
                {
                    return;
                }
                // A color already at its default is left alone, and nothing is sent or rendered.
                if(colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).IsDefaultColor)
                {
                    return;
                }
                // The color is set back to the DefaultHtmlColor of the current variant and base
                // color, not to a value from another combination.
                if(ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor).DefaultHtmlColor))
                {
                    this.ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                }
                else
                {
                    // When SetColorMap reports false, the page gets only a "reset" event carrying
                    // this color name instead of the full scheme.
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });
                }
                this.UpdatePreview();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void SelectColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                // Every selection must pass three checks: the scheme name exists in
                // ActualColorSchemes, and the variant and base color are valid option values. A
                // failed check returns silently and leaves the selection unchanged.
                if(ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null)
                {
                    return;
                }
                if(!LanviRa.Utils.DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(colorVariant))
                {
                    return;
                }
                if(!LanviRa.Utils.DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(baseColor))
                {
                    return;
                }
                this.ChangeColorScheme(colorSchemeName, colorVariant, baseColor);
                // Color defaults are only recomputed when Result reports that the selection is not
                // the current color scheme.
                if(!ColorsPage.Result.IsCurrentColorScheme)
                {
                    ColorsPage.Result.UpdateColorDefaults();
                }
                this.UpdatePreview();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void SetColorScheme(string colorSchemeName)
            {
                // Unlike SelectColorScheme, this path skips validation and the same-value check.
                // OnActivate uses it to push the stored scheme as is.
                this.ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant, ColorsPage.Result.SelectedBaseColor);
                this.UpdatePreview();
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ChangeColorScheme(string colorSchemeName, string colorVariant, string baseColor)
            {
                // The three selections are stored first, so ChangeColorSchemeColors and the
                // preview both read the new values.
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;
                ColorsPage.Result.SelectedBaseColor = baseColor;
                // The preview provider gets the new variant and base color before rendering,
                // otherwise the preview would show the previous combination.
                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ColorsPage.Result.PreviewProvider.BaseColor = ColorsPage.Result.SelectedBaseColor;
                this.ChangeColorSchemeColors(colorSchemeName, colorVariant, baseColor);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ChangeColorSchemeColors(string colorSchemeName, string variantName, string baseColor)
            {
                HtmlColorMap colorMap;
                // One entry is built for each visible theme color, with an empty Value and Enabled
                // false. An entry keeps that state if no color can be found for it below.
                ColorScheme currentColorScheme =
                    new ColorScheme
                    {
                        Id = colorSchemeName,
                        Colors = new List<ColorValue>(
                            ColorsPage.Result.DscTheme.ActualColors.Where(
                                y => y.Visible).Select(x => new ColorValue {
                                    Id = x.Name,
                                    Value = string.Empty,
                                    Enabled = false
                                }))
                    };
                // Can be null; the fallback below then has nothing to read, so colors without a
                // stored state stay disabled.
                LanviRa.Utils.ColorScheme chosenColorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
                foreach (ColorValue color in currentColorScheme.Colors)
                {
                    // Visible colors without a map are skipped and reach the page disabled with an
                    // empty value.
                    colorMap = ColorsPage.Result.GetColorMap(color.Id);
                    if(colorMap == null)
                    {
                        continue;
                    }
                    HtmlColorMap.ColorState colorState;
                    colorState = colorMap.GetColorState(variantName, baseColor);
                    // When the map holds no state for this variant and base color, the state is
                    // built from the chosen scheme's own definition. If the scheme has none
                    // either, the entry stays disabled.
                    if(colorState == null)
                    {
                        SchemeColor.ColorVersion colorVersion = null;
                        if(chosenColorScheme != null)
                        {
                            colorVersion = chosenColorScheme.GetSchemeColorVariant(colorMap.Name, variantName, baseColor);
                        }
                        if(colorVersion == null)
                        {
                            continue;
                        }
                        colorState = new HtmlColorMap.ColorState(
                            colorVersion,
                            color.Id
                        );
                    }
                    // Only resolved colors get a value, a default and Enabled true. With four
                    // visible colors and one unresolved, the JSON holds four entries, three of
                    // them enabled.
                    color.Value = colorState.SelectedHtmlColor;
                    color.DefaultValue = colorState.DefaultHtmlColor;
                    color.Enabled = true;
                }
                string json;
                // Newtonsoft's default settings keep the property names Id, Colors, Value,
                // DefaultValue and Enabled as written, and write DefaultValue as null for entries
                // that stayed disabled.
                json = JsonConvert.SerializeObject(currentColorScheme);
                this.ColorsPage.RaiseEvent("colorSchemeChanged", json);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void UpdatePreview()
            {
                // A preview request that arrives while one is still rendering is dropped, not
                // queued.
                if(this.updatingPreview.Value)
                {
                    return;
                }
                this.updatingPreview.Value = true;
                // The frame shows wait content while GetPreviewHtml builds the full preview from
                // Result.
                ColorsPage.SetWaitHtml(this.ColorsPage.PreviewFrame);
                string previewHtml;
                previewHtml = Helpers.GetPreviewHtml(ColorsPage.Result);
                ColorsPage.SetHtml(previewHtml, this.ColorsPage.PreviewFrame);
                this.updatingPreview.Value = false;
            }
            
            /// <summary>
            /// Page that owns this bridge; every handler reads and writes its Result.
            /// </summary>
            private ColorsPage ColorsPage;
            /// <summary>
            /// Set only while UpdatePreview is rendering; this is the guard checked at the start of
            /// UpdatePreview.
            /// </summary>
            private SafeFlag updatingPreview;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public JavascriptMethods()
            {
                this.updatingPreview = new SafeFlag(false);
            }

            /// <summary>
            /// Shape serialized into the colorSchemeChanged payload: the scheme name plus one entry
            /// for each visible color.
            /// </summary>
            private class ColorScheme
            {
                public string Id { get; set; }
                public List<ColorValue> Colors { get; set; }
            }

            /// <summary>
            /// One color in the payload. Enabled tells the page whether Value and DefaultValue were
            /// resolved.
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
