/*
 * Runs the colors step of a design-system wizard, where the user picks a color scheme and a
 * variant, edits single colors and sees a live preview. ColorsPage holds the shared wizard state
 * in Result, and its JavascriptMethods object receives the clicks and edits from the page script.
 * Each handler updates Result, sends the scheme's visible colors back as JSON through a
 * "colorSchemeChanged" event, and then rebuilds the preview HTML. OnActivate prepares the preview
 * provider before it pushes the selected scheme, so the first preview uses the current layout and
 * variant.
 */
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.RaltaVio;
using CefSharp;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.DesignSystemOptions;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Threading;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class ColorsPage : Page
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ColorsPage(State result) : base(result, new JavascriptMethods()) 
        {
            // The Html property returns this object's markup, so it must be built in the
            // constructor before the page is ever rendered.
            this.OptionsPageHtml = new ColorsPageHtml(this);
        }

        public override string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Colors"; }
        }

        public override string Html 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OptionsPageHtml.Html; } 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnActivate()
        {
            // The master page is checked before any preview state is configured below.
            Helpers.CheckMasterPage(Result);

            Result.PreviewProvider.ObjectInContentPlaceHolder = (WebPanel)Result.SelectedWebLayoutSet.NonGridSampleLayout.Get(LanviRa.Utils.Context.Model);
            // The provider's variant is kept equal to the selected variant here and again in
            // ChangeColorScheme, so the preview matches the chosen variant.
            Result.PreviewProvider.ColorVariant = Result.SelectedColorVariant;
            // Clearing first keeps repeated activations from adding the same samples more than
            // once.
            Result.PreviewProvider.ClearSampleComponents();
            Result.PreviewProvider.AddSampleComponent("General", Result.SelectedWebLayoutSet.NonGridSampleLayout?.FormComponentSample(LanviRa.Utils.Context.Model));
            Result.PreviewProvider.AddSampleComponent("SubWW", Result.SelectedWebLayoutSet.NonGridSampleLayout?.GridComponentSample(LanviRa.Utils.Context.Model));

            ((JavascriptMethods)JavascriptMethodsClass).SetColorScheme(Result.SelectedColorScheme);

            // The base activation runs last, after the preview provider and the script's scheme
            // are already set.
            base.OnActivate();
        }
        

        private partial class JavascriptMethods : WebPage.IJavascriptMethods
        {
            /// <summary>
            /// Namespace name reported to the WebPage.IJavascriptMethods host for these methods.
            /// </summary>
            public string JsNamespace => "colors";

            public WebPage Parent { 
                // Every handler reaches Result through the page stored here, so the page has to be
                // assigned before any handler runs.
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.ColorsPage = (ColorsPage)value; } 
            } 

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ColorSchemeClicked(string colorSchemeName)
            {
                // Clicking the scheme that is already selected does nothing, so no event is
                // re-sent and the preview is not rebuilt.
                if (ColorsPage.Result.SelectedColorScheme == colorSchemeName)
                    return;
                SelectColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ColorVariantClicked(string colorVariant)
            {
                if (ColorsPage.Result.SelectedColorVariant == colorVariant) 
                    return;
                SelectColorScheme(ColorsPage.Result.SelectedColorScheme, colorVariant);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ColorItemChanged(string colorName, string value)
            {
                // A color name with no color map is ignored without any error.
                HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
                if (colorMap == null)
                    return;
                // The incoming value is converted to hex so it can be compared with the stored
                // color, which avoids a pointless update when only the notation differs.
                value = LanviRa.Utils.ColorHandling.Helpers.RgbToHex(value);
                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).SelectedHtmlColor == value)
                {
                    return;
                }
                // When SetColorMap returns true, the whole color list is sent to the page again.
                // The preview below is rebuilt in either case.
                if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, value))
                {
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
                }
                UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetColorItem(string colorName)
            {
                HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorName);
                if (colorMap == null)
                    return;
                // A color that already has its default value needs no reset.
                if (colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).IsDefaultColor)
                    return;
                if (ColorsPage.Result.SetColorMap(colorMap, ColorsPage.Result.SelectedColorVariant, colorMap.GetColorState(ColorsPage.Result.SelectedColorVariant).DefaultHtmlColor))
                {
                    ChangeColorSchemeColors(ColorsPage.Result.SelectedColorScheme, ColorsPage.Result.SelectedColorVariant);
                }
                else
                {
                    // When SetColorMap returns false, only a "reset" event naming this one color
                    // is raised, instead of re-sending the whole list.
                    ColorsPage.RaiseEvent("reset", new object[] { colorName });
                }
                UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void SelectColorScheme(string colorSchemeName, string colorVariant)
            {
                // An unknown scheme name or an invalid variant ends the method before any state
                // changes.
                if (ColorsPage.Result.DscTheme.ActualColorSchemes.Find(x => x.Name == colorSchemeName) == null ||
                    Definitions.ColorVariant.IsValidColorVariant(colorVariant) == false)
                {
                    return;
                }
                ChangeColorScheme(colorSchemeName, colorVariant);
                // Color defaults are recomputed only when the newly selected scheme is not the
                // current one.
                if (!ColorsPage.Result.IsCurrentColorScheme)
                {
                    ColorsPage.Result.UpdateColorDefaults();
                }
                UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetColorScheme(string colorSchemeName)
            {
                // Unlike SelectColorScheme, this path does not validate the name and keeps the
                // variant already selected. OnActivate calls it to sync the page on entry.
                ChangeColorScheme(colorSchemeName, ColorsPage.Result.SelectedColorVariant);
                UpdatePreview();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ChangeColorScheme(string colorSchemeName, string colorVariant)
            {
                ColorsPage.Result.SelectedColorScheme = colorSchemeName;
                ColorsPage.Result.SelectedColorVariant = colorVariant;
                ColorsPage.Result.PreviewProvider.ColorVariant = ColorsPage.Result.SelectedColorVariant;
                ChangeColorSchemeColors(colorSchemeName, colorVariant);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ChangeColorSchemeColors(string colorSchemeName, string variantName)
            {
                // Every visible theme color starts out disabled with an empty value. A color
                // becomes enabled only when the loop below finds a color map for it and a state or
                // scheme variant.
                ColorScheme colorsList = new ColorScheme() 
                { 
                    Id = colorSchemeName, 
                    Colors = new List<ColorValue>(
                        from x in ColorsPage.Result.DscTheme.ActualColors
                        where x.Visible
                        select new ColorValue()
                        {
                            Id = x.Name,
                            Value = string.Empty, 
                            Enabled = false
                        }) 
                };
                LanviRa.Utils.ColorScheme colorScheme = ColorsPage.Result.DscTheme.GetColorScheme(colorSchemeName);
                 
                foreach (ColorValue colorValue in colorsList.Colors) 
                {
                    HtmlColorMap colorMap = ColorsPage.Result.GetColorMap(colorValue.Id);
                    if (colorMap == null)
                        continue;
                    // If the map has no state for this variant, a temporary state is built from
                    // the scheme's own definition of that variant. That state is used only for
                    // this message and is not stored in the map.
                    HtmlColorMap.ColorState state = colorMap.GetColorState(variantName);
                    if (state == null)
                    {
                        // When colorScheme is null, variant is null too, so the color stays
                        // disabled.
                        LanviRa.Utils.SchemeColor.ColorVariant variant = colorScheme?.GetSchemeColorVariant(colorMap.Name, variantName);
                        if (variant == null) 
                            continue;
                        state = new HtmlColorMap.ColorState(variant, colorValue.Id);
                    }
                    colorValue.Value = state.SelectedHtmlColor;
                    colorValue.DefaultValue = state.DefaultHtmlColor;
                    colorValue.Enabled = true;
                }
                
                // The page receives the scheme id and the full color list, including the disabled
                // entries, as one JSON string.
                string json = JsonConvert.SerializeObject(colorsList);
                ColorsPage.RaiseEvent("colorSchemeChanged", json);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void UpdatePreview()
            {
                // The flag makes a preview request that arrives during a rebuild be skipped, not
                // queued.
                if (!updatingPreview.Value)
                {
                    updatingPreview.Value = true;
                    // The wait content is shown in the preview frame while the new HTML is
                    // generated from the current Result.
                    ColorsPage.SetWaitHtml(ColorsPage.PreviewFrame);
                    string previewHtml = Helpers.GetPreviewHtml(ColorsPage.Result);
                    ColorsPage.SetHtml(previewHtml, ColorsPage.PreviewFrame);
                    updatingPreview.Value = false;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public JavascriptMethods()
            {
                // The flag starts cleared, so the first call to UpdatePreview always renders.
                this.updatingPreview = new SafeFlag(false);
            }

            private partial class ColorScheme
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public ColorScheme()
                {
                }
            }

            private partial class ColorValue
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                public ColorValue()
                {
                }
            }
        }
    }
}
